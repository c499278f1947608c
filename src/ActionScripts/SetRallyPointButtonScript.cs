using UnityEngine;

public class SetRallyPointButtonScript : UnitButtonActionScript {
    protected bool placeable; //hold a rally point
    protected Vector3 placeLocation;

    public override void Setup(MessageParams msg)  {
        // Both values are read before base.Setup, because base.Setup calls MeetsRestrictions,
        // which reads placeable.
        placeable = msg.GetParameter<bool>("Placeable");
        placeLocation = msg.GetParameter<Vector3>("HitPoint");

        base.Setup(msg);
	}
	
	/// <summary>
	/// <see cref="BaseButtonActionScript.MeetsRestrictions"/>
	/// </summary>
	public override bool MeetsRestrictions() {
        // Starts from true rather than the base result, so unit spawn limits do not gate this
        // button.
        bool restrictionsMet = true;

        // Check if the element selected by the user can hold a rally point.
        restrictionsMet &= placeable;
        
        return restrictionsMet;
    }

    /// <summary>
    /// autoDeploy is passed on unchanged; the dialog always closes afterwards.
    /// </summary>
    protected void PlaceRallyPointInternal(bool autoDeploy) {
        CommandSingleton.Instance.SetRallyPoint(GameController.Instance.activeTeam.teamBase, placeLocation, autoDeploy);
        CloseDialog();
    }

    /// <summary>
    /// sets the rally point only
    /// </summary>
	public void PlaceRallyPoint() {
        PlaceRallyPointInternal(false);
	}
}
