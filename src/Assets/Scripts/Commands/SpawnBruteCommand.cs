/*
 * Spawns a brute at the stored position through the receiver's BaseUnitSpawner, passing the male
 * flag along.
 */
using UnityEngine;

namespace SvS
{
	public class SpawnBruteCommand : ACommand
	{
		private Vector3 position;
		private bool spawnMale;
		
		public SpawnBruteCommand (GameObject receiver, Vector3 position, bool male ) : base(receiver)
		{
			this.position = position;
			spawnMale = male;
		}
		
		public override void Execute ()
		{
			BaseUnitSpawner spawner = GetReceiverComponent<BaseUnitSpawner>();
			// With no spawner it only logs, and no unit appears.
			if( spawner.IsNull() )
			{
				LogExecuteException("Required Component did not exist");
				return;
			}

			spawner.SpawnBrute( position, spawnMale );
		}
	}
}
