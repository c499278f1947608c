using UnityEngine;

public class BuildTowerButtonScript : SetRallyPointButtonScript  {

    /// <summary>
    /// Flag to indicate that terrain was hit in raycast.
    /// </summary>
    private bool terrainTargeted;
    
    private GameObject item;

    public override void Setup(MessageParams msg) {
        item = msg.GetParameter<GameObject>("Item");

        // If terrain
        terrainTargeted = item != null && item.tag == "Terrain";

        base.Setup(msg);
    }

    /// <summary>
    /// <see cref="BaseButtonActionScript.MeetsRestrictions"/>
    /// </summary>
    public override bool MeetsRestrictions() {
        // The base check requires a placeable hit point.
        bool restrictionsMet = base.MeetsRestrictions();

        restrictionsMet &= terrainTargeted;

        // Check Game Mode is Single Player
        restrictionsMet &= SceneLoader.IsGamePlaySinglePlayer();

        return restrictionsMet;
    }

	/// <summary>
	/// Builds an outpost at the targeted terrain location.
	/// </summary>
	public void BuildTowerHere() {

        // Checked again here, so a non-terrain target only closes the dialog.
        if(terrainTargeted) {
            CommandSingleton.Instance.BuildOutpost(GameController.Instance.activeTeam.teamBase, placeLocation);
        }

        CloseDialog();
    }
}
