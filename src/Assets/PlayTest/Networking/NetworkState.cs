/*
 * Base for network states: State<T> builds a new instance and runs Init before returning it, so
 * callers get a ready state. Enter, Update and Exit default to doing nothing.
 */
using UnityEngine;

namespace Synerex {
    public abstract class NetworkState : IInitable {
        public abstract void Init();
        
        protected NetworkState() {
        }

        public static T State<T>() where T : NetworkState, new() {
            var state = new T();
            state.Init();
            return state;
        }
    
        public virtual void Enter() {
            
        }
        
        public virtual void Update() {
            
        }
        
        public virtual void Exit() {
            
        }
    }
}
