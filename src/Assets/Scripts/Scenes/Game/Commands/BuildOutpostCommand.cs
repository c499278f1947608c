/*
 * Command that builds an outpost at a position through the receiver's BaseUnitSpawner and passes
 * the resulting object to an optional callback.
 */
using UnityEngine;
using System;

namespace SvS
{
	public class BuildOutpostCommand : ACommand
	{
		private Vector3 position;
        private Action<GameObject> callback;

		public BuildOutpostCommand(GameObject receiver, Vector3 position, Action<GameObject> callback) : base(receiver)
		{ 
			this.position = position;
            this.callback = callback;
        }

		public override void Execute()
		{
			var baseSpawner = GetReceiverComponent<BaseUnitSpawner>();
			if (baseSpawner.IsNull())
			{
				LogExecuteException("Required Component did not exist");
				return;
			}

			var outpost = baseSpawner.BuildOutpost(position);
            // The callback may be null, as the shorter BuildOutpost extension passes; SafeFire
            // then skips it.
            callback.SafeFire(outpost);
		}
	}
}
