/*
 * Class: GroundController
 * Purpose: deactivates all the ground colliders in the beginning
 * 			based on the type of football(football/pass) , activate the appropriate colliders
 * 
 * */

using UnityEngine;

public class GroundController : MonoBehaviour {

	public GameObject runColliders;
	public GameObject passColliders;
	public GameObject yardColliders;
	public GameObject zoneColliders;
	public GameObject zeroYardColliderLeft;
	public GameObject zeroYardColliderRight;
	public GameObject left_EndZone;
	public GameObject right_EndZone;
	public GameObject outOfBoundColliders;
	public GameObject onSideCollider_Left;
	public GameObject onSideCollider_Right;
	public GameObject Penalty_Flags;
	public GameObject fumbles;
	
	
	/// <summary>
	/// Switches off every collider group except the out-of-bounds group and the two onside-kick
	/// objects, which keep their current state; callers then enable the groups a play needs.
	/// </summary>
	public void DeActivateAllColliders()
	{
		ActivateYardColliders(false);
		ActivateRunColliders(false);
		ActivatePassColliders(false);
		ActivateLeftEndZoneCollider(false);
		ActivateRightEndZoneCollider(false);
		ActivateZoneColliders(false);
		ActiveAllPenaltyFlags(false);
		ActivateFumbles(false);
		ActivateZeroYardColliders(false);
	}
	
	/// <summary>
	/// The flag passes straight through, so true switches the out-of-bounds group on and false
	/// switches it off.
	/// </summary>
	public void deActivateOutOfBoundColliders(bool yesno)
	{
		GameController.SetActiveRecursively(outOfBoundColliders, yesno);
	}
	
	/// <summary>
	/// Every group toggle below goes through here, and it uses GameController.SetActiveRecursively
	/// rather than plain SetActive.
	/// </summary>
	private void ActivateCollider(GameObject colliderObject, bool yesno)
	{
		GameController.SetActiveRecursively(colliderObject, yesno);
	}
	
	/// <summary>
	/// The left and right zero-yard objects always take the same state.
	/// </summary>
	public void ActivateZeroYardColliders(bool yesno)
	{
		ActivateCollider(zeroYardColliderLeft, yesno);
		ActivateCollider(zeroYardColliderRight, yesno);
	}
	
	public void ActivateZoneColliders(bool yesno)
	{
		ActivateCollider(zoneColliders, yesno);
	}
	
	public void ActivateLeftEndZoneCollider(bool yesno)
	{
		ActivateCollider(left_EndZone, yesno);
	}
	
	public void ActivateRightEndZoneCollider(bool yesno)
	{
		ActivateCollider(right_EndZone, yesno);
	}
	
	/// <summary>
	/// This method, like the run and pass toggles, logs a trace line through Synerex.Log.t before
	/// changing state.
	/// </summary>
	public void ActivateYardColliders(bool yesno)
	{
		Synerex.Log.t("GroundController","GroundController :: ActivateYardColliders");
		ActivateCollider(yardColliders,yesno);
	}
	
	public void ActivateRunColliders(bool yesno)
	{
		Synerex.Log.t("GroundController","GroundController :: ActivateRunColliders");
		ActivateCollider(runColliders,yesno);
	}
	
	public void ActivatePassColliders(bool yesno)
	{
		Synerex.Log.t("GroundController","GroundController :: ActivatePassColliders");
		ActivateCollider(passColliders,yesno);
	}
	
	
	/// <summary>
	/// Besides toggling the left onside object, this makes sure the pass group is active, even when
	/// yesno is false; it never switches the pass group off.
	/// </summary>
	public void ActivateOnsideKickCollidersLeft(bool yesno)
	{
		ActivateCollider(onSideCollider_Left,yesno);
		if (!passColliders.activeSelf)
		{
			passColliders.SetActive(true);
		}
	}
	
	/// <summary>
	/// Same as the left version but for the right onside object, including forcing the pass group
	/// on with plain SetActive.
	/// </summary>
	public void ActivateOnsideKickCollidersRight(bool yesno)
	{
		ActivateCollider(onSideCollider_Right,yesno);
		if (!passColliders.activeSelf)
		{
			passColliders.SetActive(true);
		}
	}
	
	public void ActiveAllPenaltyFlags(bool yesno)
	{
		ActivateCollider(Penalty_Flags, yesno);
	}
	
	public void ActivateFumbles(bool yesno)
	{
		ActivateCollider(fumbles, yesno);
	}
}
