using UnityEngine;

/// <summary>
/// UnitsStationedHere class is the script attached on UI. It will be call for each interest point and it will show the
/// number of stationed units position is interested. 
/// </summary>
public class UnitsStationedHere : BaseUIActionScript
{
    public UILabel stationedLabel;
    private GameObject item;
    /// Class contains stationed units information 
    private StationAndDeployUnits sadu;

    /// <summary>
    /// Functional method: Setup
    /// </summary>
    /// <param name="msg"></param>
    public override void Setup(MessageParams msg)
    {
        // The message must carry an "Item" GameObject with StationAndDeployUnits. This must happen
        // before the first OnUpdate, which uses sadu.
        item = msg.GetParameter<GameObject>("Item");
        sadu = item.GetComponent<StationAndDeployUnits>();
        base.Setup(msg);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Recounted every frame, and only the active team's stationed units at this point are
        // counted.
        int countUninoNow = sadu.GetStationedUnitsCount(GameController.Instance.activeTeam);
        stationedLabel.text = countUninoNow.ToString();
    }
}
