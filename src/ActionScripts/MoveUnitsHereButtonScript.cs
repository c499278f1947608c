/*
 * Drives a dialog button that sends the troops the player has already selected to the clicked
 * target. Setup reads the clicked object from "Item", labels the button as neutral, friendly or
 * enemy, and then lets the base chain read "Placeable" and "HitPoint" and enable the button. The
 * button is enabled only when the spot is placeable and the active team's top queued action is a
 * troop selection. MoveUnitsHere then sets a rally point on terrain, or targets the clicked object
 * otherwise. It removes that troop selection action from the queue and deploys the units it
 * carries.
 */
using UnityEngine;

public class MoveUnitsHereButtonScript : SetRallyPointButtonScript {

    // UI
    public bool specialActionOnDeploy = false;
    /// <summary>
    /// Optional label; when it is unassigned, SetButtonText does nothing.
    /// </summary>
    public UILabel buttonText;
    public string neutralText = null;
    public string friendlyText = null;
    public string enemyText = null;
    //flag to indicate that terrain was hit in raycast.
    private bool terrainTargeted;

    /// <summary>
    /// Clicked object from the "Item" parameter; it may be null.
    /// </summary>
    private GameObject item;

    public override void Setup(MessageParams msg)  {
        item = msg.GetParameter<GameObject>("Item");

        // If terrain
        terrainTargeted = false;
        // With no item, the label keeps its previous text and terrainTargeted stays false.
        if(item != null) {
            if(item.tag == "Terrain") {
                terrainTargeted = true;
                SetButtonText(neutralText);
            }
            else if(IsSelectedItemFriendly(item)) {
				SetButtonText(friendlyText);
            }
			else {
				SetButtonText(enemyText);
			}
        }

        // Runs last, because the base Setup ends by evaluating MeetsRestrictions, and that reads
        // item and the fields set above.
        base.Setup(msg);
	}

    public void SetButtonText(string input) {

        if(buttonText != null) {
            buttonText.text = input;
        }
    }

    /// <summary>
    /// <see cref="BaseButtonActionScript.MeetsRestrictions"/>
    /// </summary>
    public override bool MeetsRestrictions() {
        bool restrictionsMet = base.MeetsRestrictions();

        // The base check here is only the "Placeable" flag, because SetRallyPointButtonScript does
        // not chain further.
        restrictionsMet &= AreTroopsSelected();
        if(specialActionOnDeploy) {
            // The ownership and single-player checks apply only to buttons flagged to run the
            // special deploy action.
            restrictionsMet &= IsReinforcementAllowed();
        }

        return restrictionsMet;
    }

    private bool AreTroopsSelected() {

        // Only peeks at the queue; MoveUnitsHere later removes the same action with DequeueAction.
        GameAction action = GameController.Instance.activeTeam.TopAction();

        return action != null && action.type == GameAction.GameActionType.TROOP_SELECTION;
    }

    /// <summary>
    /// Returns false when the target's UnitInfo, found in its children, belongs to another team, or
    /// when the match is multiplayer.
    /// </summary>
    private bool IsReinforcementAllowed() {
        bool returnValue = true;

        //Check in which allegiance the targeted Guard Tower belongs to.
        if(item.GetComponentInChildren<UnitInfo>().MyTeam != GameController.Instance.activeTeam) {
            returnValue = false;
        }

        // Check Game Mode is Single Player
        if(SceneLoader.IsGamePlayMultiplayer()) {
            returnValue = false;
        }

        return returnValue;
    }

    /// <summary>
    /// True only when a top action exists and its "GameObject" parameter differs from item; with an
    /// empty queue it returns false.
    /// </summary>
    private bool ItemIsNotCurrentRallyPoint() {
        bool notCurrent = false;

        GameAction action = GameController.Instance.activeTeam.TopAction();
        if(action != null) {
            notCurrent = item != action.GetParameter<GameObject>("GameObject");
        }

        return notCurrent;
    }

    /// <summary>
    /// Places the rally point and deploys units based on the rally point class.
    /// </summary>
    public void MoveUnitsHere() {

        // if terrain, normal rally point mechanic
        if(terrainTargeted) {
            // On terrain, sets a plain rally point at the hit location with auto-deploy off.
            PlaceRallyPointInternal(false);
        }
        else {
            CommandSingleton.Instance.TargetRallyablePoint(GameController.Instance.activeTeam.teamBase, item);
        }

        // Removes the troop selection action checked in AreTroopsSelected; its "Units" and
        // "Script" parameters hold what to deploy and the script that deploys it.
        GameAction action = GameController.Instance.activeTeam.DequeueAction();
        GameObject[] units = action.GetParameter<GameObject[]>("Units");
        StationAndDeployUnits script = action.GetParameter<StationAndDeployUnits>("Script");

        // The same flag that gates the reinforcement check is passed on to the deployment.
        script.DeployUnits(units, specialActionOnDeploy);

        CloseDialog();
    }

    public bool IsSelectedItemFriendly(GameObject item) {
        bool returnValue;

        UnitInfo unitInfo = item.GetComponent<UnitInfo>();

        returnValue = unitInfo.MyTeam == GameController.Instance.activeTeam;

        return returnValue;
    }
}
