/*
 * Holds placement flags for a rally point and stores the visibility passed to SetVisibility.
 */
using UnityEngine;

public class RallypointPlaceable : MonoBehaviour, ISetVisibility {
    public const string SetVisibilityName = "SetVisibility";
    public bool canPlaceNearby = true;
	public bool isVisible = true;

    public void SetVisibility(bool visible) {
		isVisible = visible;
    }
}
