using UnityEngine;

/// <summary>
/// ScoreUI is the class that shows the Score of the current team at regular intervals
/// </summary>
public class ScoreUI : MonoBehaviour
{
    public UILabel scoreValueLabel;

    private Team team
    {
        get
        {
            // Looked up each frame, so the label follows whichever team is active.
            return GameController.Instance.activeTeam;
        }
    }

    void Update()
    {
        // When no team is active, the label keeps its previous text.
        if (team != null)
        {
            scoreValueLabel.text = team.GetScore().ToString();
        }
    }

}
