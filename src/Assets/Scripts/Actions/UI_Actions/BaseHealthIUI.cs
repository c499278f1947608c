using UnityEngine;

/// <summary>
/// BaseHealthUI is the class that assigns values to the UI that reflects a team's base health
/// </summary>
public class BaseHealthIUI : MonoBehaviour
{
    public Team team;
    public UILabel roundValueLabel;

    string format = "{0}/{1}";
    
    private int maxMorale = 5;
    public void Start()
    {
        // The rule value replaces the default of 5 before the first Update.
        maxMorale = RuleController.Instance.numberOfEnemiesTouchBase;
    }

    void Update()
    {
        if (roundValueLabel != null)
        {
            // Shows remaining out of maximum, e.g. max 5 with 2 units reached gives "3/5".
            roundValueLabel.text = string.Format(format, maxMorale - team.unitsReachedMyBase, maxMorale);
        }
    }

}
