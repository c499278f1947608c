/*
 * Enables auto-deploy only when the spot is placeable; AutoDeploy then sets a rally point with
 * auto-deploy on at the hit point and closes.
 */
using UnityEngine;

public class TerrainDialogScript : GameDialog {

    public UIButton autoDeployButton;
    private Vector3 placeLoc;

    protected override void SetupFromMessage(MessageParams msg) {
        base.SetupFromMessage(msg);

        bool placeable = msg.GetParameter<bool>("Placeable");

        // Expects the button to be assigned in the editor, since it is set without a null check.
        autoDeployButton.isEnabled = placeable;

        placeLoc = msg.GetParameter<Vector3>("HitPoint");
    }
    
    private void PlaceRallyPointInternal(bool autoDeploy) {
        CommandSingleton.Instance.SetRallyPoint(GameController.Instance.activeTeam.teamBase, placeLoc, autoDeploy);
        Close();
    }

    public void AutoDeploy() {
        PlaceRallyPointInternal(true);
    }
}
