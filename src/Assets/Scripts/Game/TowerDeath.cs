/*
 * Instead of being removed, a destroyed tower passes to the team that killed it, and its agent
 * goes idle. With no killer, only a warning is logged.
 */
using UnityEngine;

public class TowerDeath : DeathActuator {
    private UnitInfo myUnitInfo;

    void Start() {
        myUnitInfo = transform.root.GetComponentInChildren<UnitInfo>();
    }

    protected override void OnDeathActions(UnitAgentScript.PerceptionState state) {
        Team killedby = state.killedBy;

        if (null != killedby) {
            myUnitInfo.AssignOwnership(killedby);
            state.agent.SwitchToIdle();
        } else {
            Debug.LogWarning("I am dead with no killer?");
        }
    }
}
