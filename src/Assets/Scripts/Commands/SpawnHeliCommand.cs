/*
 * Has the receiver's BaseUnitSpawner spawn a helicopter at the stored position.
 */
using UnityEngine;

namespace SvS
{
	public class SpawnHeliCommand : ACommand
	{
		private Vector3 position;
		
		public SpawnHeliCommand (GameObject receiver, Vector3 position) : base(receiver)
		{
			this.position = position;
		}
		
		public override void Execute ()
		{
			BaseUnitSpawner spawner = GetReceiverComponent<BaseUnitSpawner>();
			// A missing spawner is logged and the command ends without spawning.
			if( spawner.IsNull() )
			{
				LogExecuteException("Required Component did not exist");
				return;
			}

			spawner.SpawnHelicopter( position );
		}
	}
}
