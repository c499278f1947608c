/*
 * Decides once per target whether the unit avoids it. When a target first appears, a roll from 0
 * to 100 is compared with AvoidanceFactor, so a factor of 25 gives about a one-in-four chance. The
 * result holds until the target is lost, which resets it.
 */
using UnityEngine;

public class AvoidancePerceptron : PerceptronScript
{
    UnitInfo myUnitInfo;

    private bool checkedForAvoidance = false, avoid = false;
    
    void Start()
    {
        myUnitInfo = GetComponentInParent<UnitInfo>();
    }
    
    public override void Perceive(UnitAgentScript.PerceptionState state)
    {
        if(state.targetUnit != null)
        {
            if(!checkedForAvoidance)
            {
                checkedForAvoidance = true;
                
                float random = Random.Range(0.0f, 100.0f);
                if(random < myUnitInfo.AvoidanceFactor)
                {
                    avoid = true;
                }
            }
        }else
        {
            checkedForAvoidance = false;
            avoid = false;
        }
        state.avoidTarget = avoid;
    }
}
