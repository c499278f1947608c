/*
 * Command that points each given unit's UnitAgentScript at a rally point and sets whether it
 * performs its special action on deployment.
 */
using UnityEngine;

namespace SvS
{
    public class DeployUnitsCommand : ACommand
    {
        private GameObject[] units;
        private GameObject targetRally;
        private bool specialAction;

        public DeployUnitsCommand(GameObject receiver, GameObject[] units, GameObject targetRallyPoint, bool specialActionOnDeploy) : base(receiver)
        {
            this.units = units;
            this.targetRally = targetRallyPoint;
            this.specialAction = specialActionOnDeploy;
        }

        public override void Execute()
        {
            var gameObject = targetRally;

			if (this.units != null) {
				foreach (var obj in this.units) {
					if (obj == null)
						continue;

					var script = obj.GetComponent<UnitAgentScript> ();
					// Without a target, the first unit that has the script supplies its current
					// rally point, and every later unit receives that same point. For units [null,
					// A with R1, B with R2], both A and B go to R1.
					if (gameObject == null && script != null) {
						gameObject = script.MyCurrentRallyPoint;
					}	
					if (script != null) {
							script.SetRallyPoint (gameObject);
							script.PerformSpecialActionOnDeployment = specialAction;
					}
				}
			}
        }
    }
}
