using UnityEngine;

public class BaseModel : MonoBehaviour, IConvertOwnership 
{
	//A player1 flag object
	public GameObject player1Model;
	
	//A player2 flag object
	public GameObject player2Model;
	
	/// <summary>
	/// Reference to team
	/// </summary>
	UnitInfo myUnitInfo;

	// Use this for initialization
	void Start () 
	{
		myUnitInfo = transform.root.GetComponentInChildren<UnitInfo>();
		Activate();
	}

	void Activate()
	{
		if(myUnitInfo != null)
		{
			// A side other than PLAYER_1 or PLAYER_2 leaves both models as they were.
			if(myUnitInfo.MyTeam.getSide() == Sides.PLAYER_1)
			{
				player1Model.SetActive(true);
				player2Model.SetActive(false);
			}
			if(myUnitInfo.MyTeam.getSide() == Sides.PLAYER_2)
			{
				player1Model.SetActive(false);
				player2Model.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Re-reads the team from UnitInfo so the flag model follows a change of owner.
	/// </summary>
	public void OnConvertedOwnership(Team team)
	{ 
		Activate();
	}
}
