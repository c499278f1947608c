/*
 * Asks the receiver's BaseUnitSpawner to place a rally point at the stored position, then passes
 * the resulting GameObject to the callback.
 */
using System;
using UnityEngine;

namespace SvS
{
	public class SetRallyPointCommand : ACommand
	{
		private Vector3 position;
		private bool autoDeploy;
		private Action<GameObject> callback;
		
		public SetRallyPointCommand (GameObject receiver, Vector3 position, bool autoDeploy, Action<GameObject> callback ) : base(receiver)
		{
			this.position = position;
			this.autoDeploy = autoDeploy;
			this.callback = callback;
		}
		
		public override void Execute ()
		{
			BaseUnitSpawner spawner = GetReceiverComponent<BaseUnitSpawner>();
			// With no spawner it logs and returns early, so the callback never fires.
			if( spawner.IsNull() )
			{
				LogExecuteException("Required Component did not exist");
				return;
			}

			GameObject result = spawner.PlaceRallyPoint( position, autoDeploy );
			
			callback.SafeFire( result );
		}
	}
}
