using UnityEngine;

/// <summary>
/// ResourceUpdateUI is the class that displays the team's current resource levels 
/// </summary>
public class ResourceUpdateUI : MonoBehaviour
{
    public UILabel resourceValueLabel;
    string format = "{0}/{1}";

    /// For owner comparison	
    private Team team
    {
        get
        {
            // Read every frame, so a change of active team shows up on the next frame.
            return GameController.Instance.activeTeam;
        } 
    }

    void Update()
    {
        if (team != null)
        {
            // Current resources over the cap, e.g. 40 of 100 gives "40/100".
            resourceValueLabel.text = string.Format(format, team.resources, team.resourcesMax);
        }
    }
}
