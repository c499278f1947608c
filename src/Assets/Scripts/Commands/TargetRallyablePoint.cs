/*
 * Makes the receiver's BaseUnitSpawner take the given GameObject as its current rally point, and
 * logs instead of acting when the spawner is missing.
 */
using UnityEngine;

namespace SvS
{
	public class TargetRallyablePoint : ACommand
	{
		private GameObject target;
		
		public TargetRallyablePoint (GameObject receiver, GameObject target) : base(receiver)
		{
			this.target = target;
		}
		
		public override void Execute ()
		{
			BaseUnitSpawner spawner = GetReceiverComponent<BaseUnitSpawner>();
			if( spawner.IsNull() )
			{
				LogExecuteException("Required Component did not exist");
				return;
			}

			spawner.AssignCurrentRallyPoint( this.target );
		}
	}
}
