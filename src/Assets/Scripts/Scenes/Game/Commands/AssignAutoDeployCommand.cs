/*
 * Command that makes the receiver's BaseUnitSpawner deploy units automatically to one rally point,
 * using the spawner's current rally point when none is given.
 */
using UnityEngine;

namespace SvS
{
    public class AssignAutoDeployCommand : ACommand
    {
        private GameObject rallyPoint;

        public AssignAutoDeployCommand(GameObject receiver, GameObject rallypoint) : base(receiver)
        {
            rallyPoint = rallypoint;
        }

        public override void Execute()
        {
            var baseSpawner = GetReceiverComponent<BaseUnitSpawner>();

            if (rallyPoint == null)
                rallyPoint = baseSpawner.CurrentRallyPoint;

      	    // tell the spawner to automatically deploy units (only with this rallypoint).
            baseSpawner.AssignAutoDeployPoint(rallyPoint);
        }
    }
}
