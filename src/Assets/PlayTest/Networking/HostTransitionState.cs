/*
 * Network state whose Init does nothing; Enter, Update and Exit keep the base no-ops.
 */
using UnityEngine;

namespace Synerex {
    public class HostTransitionState : NetworkState {
        public HostTransitionState() {
            
        }

        public override void Init() {
        }
    }
}
