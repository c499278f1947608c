using UnityEngine;

/// <summary>
/// TowerStatsUI class is the UI that response for the update and display of both ally and enemy's towers' stats. 
/// </summary>
public class TowerStatsUI : BaseUIActionScript
{
    public UILabel statsLabel;

    private GameObject item;

    /// UnitInfo
    private UnitInfo myUnitInfo;

    string format = "{0}/{1}/{2}";

    public override void Setup(MessageParams msg)
    {
        // The message must carry an "Item" GameObject with a UnitInfo. Setup runs before the first
        // Update because the dialog broadcasts it while activating.
        item = msg.GetParameter<GameObject>("Item");
        myUnitInfo = item.GetComponent<UnitInfo>();
        base.Setup(msg);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        
        // for both team can see own unit
        if (myUnitInfo.MyTeam == GameController.Instance.activeTeam)
        {
            // Damage/range/health, e.g. 12, 3 and 50 give "12/3/50".
            statsLabel.text = string.Format(format, myUnitInfo.Damage, myUnitInfo.Range, myUnitInfo.Health);
        }
        else  // if Team A peole see team B people, they can not see the detail stats info
        {
            // Other teams' towers show "??/??/??".
            statsLabel.text = string.Format(format, "??", "??", "??");
        }
    }
}
