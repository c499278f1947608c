/*
 * Base for death handlers: OnDeath passes the perception state to OnDeathActions, which subclasses
 * override.
 */
using UnityEngine;

public abstract class DeathActuator : MonoBehaviour {
    public void OnDeath(UnitAgentScript.PerceptionState state) {
        OnDeathActions(state);
    }

    protected virtual void OnDeathActions(UnitAgentScript.PerceptionState state) { }
}
