/// <summary>
/// Enables the button only while the rally point or tower passed in "Units stationed" holds units
/// of the active team; clicking selects all of them.
/// </summary>
public class SelectUnitsButtonScript : BaseButtonActionScript {
    private StationAndDeployUnits stationedScript;

    public override void Setup(MessageParams msg)  {
        base.Setup(msg);

        stationedScript = msg.GetParameter<StationAndDeployUnits>("Units stationed");
    }

    public override bool MeetsRestrictions() {
        bool result = base.MeetsRestrictions();

        // The null check comes first, so a missing parameter disables the button rather than
        // dereferencing null.
        result &= stationedScript != null && stationedScript.AreUnitsStationed(GameController.Instance.activeTeam);

        return result;
    }


    public void SelectAllUnits() {

        CommandSingleton.Instance.SelectUnits(GameController.Instance.activeTeam, stationedScript, stationedScript.GetStationedUnits(GameController.Instance.activeTeam));
        CloseDialog();
    }
}
