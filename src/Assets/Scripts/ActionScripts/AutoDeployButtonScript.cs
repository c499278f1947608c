using UnityEngine;

public class AutoDeployButtonScript : SetRallyPointButtonScript {

    /// <summary>
    /// Flag for terrain targeted.
    /// </summary>
    private bool terrainTargeted;
    /// <summary>
    /// Flag for item selected.
    /// </summary>
    private bool itemSelected;

    private GameObject item;

    public override void Setup(MessageParams msg)  {
        // item must be set before base.Setup, which ends in MeetsRestrictions.
        item = msg.GetParameter<GameObject>("Item");
        itemSelected = msg.GetParameter<bool>("ItemSelected");

        // If terrain
        terrainTargeted = item != null && item.tag == "Terrain";

        base.Setup(msg);
    }

    /// <summary>
    /// <see cref="BaseButtonActionScript.MeetsRestrictions"/>
    /// </summary>
    public override bool MeetsRestrictions() {
        // Either the base restrictions are met, or a placeable item that is not terrain is selected.
        bool restrictionsMet = base.MeetsRestrictions() || placeable && itemSelected && !terrainTargeted;
        // Applied on top of either branch, so a target that is already the auto-deploy point
        // always disables the button.
        restrictionsMet &= ItemIsNotAutoDeployPoint();
        return restrictionsMet;
    }

    private bool ItemIsNotAutoDeployPoint() {
		GameObject AutoDeployPt = GameController.Instance.activeTeam.baseSpawner.AutoDeployPoint;
		// If item and AutoDeployPoint are both null they compare equal, and the button is
		// disabled.
		bool notAuto = (AutoDeployPt != item);
		return notAuto;
	}

	/// <summary>
	/// Places the rally point and assigns the auto deployment to it.
	/// </summary>
	public void AssignAutoDeployHere() {

        // if terrain, normal rally point mechanic
        if(terrainTargeted) {
            PlaceRallyPointInternal(false);
        }
        else {
            CommandSingleton.Instance.TargetRallyablePoint(GameController.Instance.activeTeam.teamBase, item);
        }
        //trigger the auto deployment

        CommandSingleton.Instance.AssignAutoDeployment(GameController.Instance.activeTeam.teamBase, null);
        
        CloseDialog();
    }
}
