/*
 * Tracks which side is active and whether it matches this device's configured side, recomputing
 * that flag whenever the active side changes.
 */
using UnityEngine;


public class MPTeamController : MonoBehaviour 
{

	public Team leftSideTeam;
	public Team rightSideTeam;
	
	bool isActiveTeamOnDevice = false;
	public Sides devicesTeamSide;
	public int devicesPlayerNo = 0;
	int isHost = 0;
	Sides activeTeamsSide;
	
	/// <summary>
	/// The active side starts undecided, so the device counts as active only if devicesTeamSide is
	/// also NOT_DECIDED.
	/// </summary>
	void Awake() 
	{
		activeTeamsSide = Sides.NOT_DECIDED;
		setIsActiveTeamOnDevice();
	}

	void setIsActiveTeamOnDevice()
	{
		if (devicesTeamSide == activeTeamsSide)
		{
			isActiveTeamOnDevice = true;
		}
		else
		{
			isActiveTeamOnDevice = false;
		}
	}
	
	public void setActiveTeam(Sides inActiveTeamsSide)
	{
		activeTeamsSide = inActiveTeamsSide;
		setIsActiveTeamOnDevice();
	}
	
	/// <summary>
	/// PLAYER_1 maps to the left team and PLAYER_2 to the right; any other side, including
	/// NOT_DECIDED, returns null.
	/// </summary>
	public Team getActiveTeam()
	{
		Team outActiveTeam = null;
		
		if (activeTeamsSide == Sides.PLAYER_1)
		{
			outActiveTeam = leftSideTeam;
		}
		else if (activeTeamsSide == Sides.PLAYER_2)
		{
			outActiveTeam = rightSideTeam;
		}
		
		return outActiveTeam;
	}
	
	public Team getDeviceTeam()
	{
		Team deviceTeam = null;
		return deviceTeam;
	}
	
	public void switchTeam()
	{
	}
	
	public bool getIsActiveTeamOnDevice()
	{
		return isActiveTeamOnDevice;
	}
}
