/*
 * Base for agent sensors, each of which reads and updates the shared perception state in Perceive.
 */
using UnityEngine;

public abstract class PerceptronScript : MonoBehaviour {
    protected UnitAgentScript agent;

    public abstract void Perceive(UnitAgentScript.PerceptionState state);

    public virtual void SetAgent(UnitAgentScript agent) {
        this.agent = agent;
    }
}

public static class PerceptronExtensions {
    public static void SafePerceive(this PerceptronScript script, UnitAgentScript.PerceptionState state) {
        // Unity's overloaded null check also skips a destroyed component.
        if (null != script) {
            script.Perceive(state);
        }
    }
}
