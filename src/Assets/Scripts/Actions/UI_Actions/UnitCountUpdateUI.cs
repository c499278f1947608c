using UnityEngine;

/// <summary>
/// UnitCountUpdateUI is the class that updates and displays the team's unit count and unit count maximums
/// </summary>
public class UnitCountUpdateUI : MonoBehaviour
{
    public UILabel unitCountValueLabel;
    string format = "{0}/{1}";

    /// For owner comparison	
    private Team team
    {
        get
        {
            // Resolved every frame, so the count follows the active team.
            return GameController.Instance.activeTeam;
        }
    }

    void Update()
    {
        if (team != null)
        {
            // Current units over the team's maximum, e.g. 3 of 10 gives "3/10".
            unitCountValueLabel.text = string.Format(format, team.unitCount, team.GetUnitCountMax());
        }
    }
}
