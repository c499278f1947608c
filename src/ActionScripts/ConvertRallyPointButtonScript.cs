using UnityEngine;

public class ConvertRallyPointButtonScript : UnitButtonActionScript {

    public int numberOfUnitsToConvert = 1;

    private GameObject item;
    private UnitInfo itemUnitInfo;
    private StationAndDeployUnits sadu;

	/// <summary>
	/// The fields are filled before base.Setup because base.Setup calls MeetsRestrictions, which
	/// reads itemUnitInfo and sadu.
	/// </summary>
	public override void Setup(MessageParams msg)  {
        item = msg.GetParameter<GameObject>("Item");
        itemUnitInfo = item.GetComponentInChildren<UnitInfo>();
        sadu = item.GetComponent<StationAndDeployUnits>();
        base.Setup(msg);
	}

    /// <summary>
    /// <see cref="BaseButtonActionScript.MeetsRestrictions"/>
    /// </summary>
    public override bool MeetsRestrictions() {
        // Each check uses &= with no short circuit, so every check runs even after one fails.
        bool restrictionsMet = base.MeetsRestrictions();

        // Check Team
        restrictionsMet &= GameController.Instance.activeTeam == itemUnitInfo.MyTeam;

        // Check that there are enough units to convert the Rally Point
        restrictionsMet &= sadu.GetStationedUnitsCount(GameController.Instance.activeTeam) >= numberOfUnitsToConvert;

        // Check Game Mode is Single Player
        restrictionsMet &= SceneLoader.IsGamePlaySinglePlayer();

        return restrictionsMet;
    }

	/// <summary>
	/// Converts the rally point into an outpost.
	/// </summary>
	public void ConvertRallyPoint() {

        CommandSingleton.Instance.ConvertTower(item, UnitTypesEnum.Outpost);

        CloseDialog();
    }
}
