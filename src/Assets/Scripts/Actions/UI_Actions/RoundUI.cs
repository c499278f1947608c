using UnityEngine;

/// <summary>
/// RoundUI is the class that reports the current round of play
/// </summary>
public class RoundUI : MonoBehaviour
{
    public UILabel roundValueLabel;
    private int round;
	// Use this for initialization
	void Start () 
    {
        // The label shows the round number plus one, so 0 displays as "1". It is set once and
        // never refreshed.
        round = BGUtilities.GetRoundNumber() + 1;
	    if (roundValueLabel != null)
	    {
	        roundValueLabel.text = round.ToString();
	    }
	}

}
