/*
 * Turns an EasyTouch simple tap into a "ShowUI" broadcast to the tapped object. Each tap first
 * finds the terrain point under the finger. It then casts straight down through that point and
 * sorts every hit by layer: terrain, a rally-point spawn area owned by the active team, or a
 * selectable object. All dialogs are hidden first. The chosen object, or else the terrain root,
 * then receives a MessageParams with the placeable and selected flags, the object itself, and the
 * terrain hit point when terrain was hit.
 */
using UnityEngine;

public class TapController : MonoBehaviour
{
    public const string PlaceableParam = "Placeable";
    public const string ItemSelectedParam = "ItemSelected";
    public const string ItemParam = "Item";
    public const string HitPointParam = "HitPoint";

    public Camera raycastCam;
    public float sphereCastRadius;
    public LayerMask sphereCastMask;
    public LayerMask terrainMask;
    public LayerMask rallypointSpawnMask;
    public LayerMask raycastSelectorMask;

    private bool placeable;
    private bool itemSelected;
    private bool terrainSelected;
    private GameObject item;
    private GameObject terrainItem;
    private GameObject fromStation;
    private Vector3 terrainHitLoc = Vector3.zero;

    void Start()
    {
        EasyTouch.On_SimpleTap += OnTap;
    }

    void OnDestroy()
    {
        EasyTouch.On_SimpleTap -= OnTap;
    }

    void OnTap(Gesture gesture)
    {
        // Taps over an EasyTouch reserved area are ignored before any state is reset, so the
        // previous tap's fields stay as they were.
        if(gesture.isHoverReservedArea) {
            return;
        }

        placeable = false;
        itemSelected = false;
        terrainSelected = false;
        terrainHitLoc = Vector3.zero;
        item = null;

        //Find the point on the terrain under the tap
        Ray ray = raycastCam.ScreenPointToRay(gesture.position);
        // Pulls the ray origin 100 units back behind the camera, so terrain at or just behind the
        // camera position is still found within the 1000-unit range.
        ray.origin += -ray.direction * 100f;
        RaycastHit terrainHit;
        if(!Physics.Raycast(ray, out terrainHit, 1000f, terrainMask)) {
            return;
        }

        //Cast straight down through that point to collect everything stacked on it
        ray = new Ray(terrainHit.point + Vector3.up * 1000f, Vector3.down);
        RaycastHit[] hits = Physics.RaycastAll(ray, 2000f, sphereCastMask);
        if(hits != null) {
            foreach(RaycastHit hit in hits) {
                // The layer bit is compared to each mask's value for equality, so each mask must
                // contain exactly one layer; a mask that includes two layers never matches.
                int layerBit = 1 << hit.collider.gameObject.layer;
                bool ownedByActiveTeam = false;
                UnitInfo unitInfo = hit.collider.GetComponentInParent<UnitInfo>();
                RallypointPlaceable rallypointPlaceable = hit.collider.GetComponentInParent<RallypointPlaceable>();

                if(unitInfo != null && unitInfo.MyTeam == GameController.Instance.activeTeam) {
                    ownedByActiveTeam = true;
                }

                if(layerBit == terrainMask.value) {
                    itemSelected = true;
                    terrainSelected = true;
                    terrainHitLoc = hit.point;
                    terrainItem = hit.collider.transform.root.gameObject;
                }

                // A spawn area makes the tap placeable only when its unit belongs to the active
                // team and its RallypointPlaceable is both visible and allows nearby placement.
                if(layerBit == rallypointSpawnMask.value && ownedByActiveTeam && rallypointPlaceable != null && rallypointPlaceable.canPlaceNearby && rallypointPlaceable.isVisible) {
                    placeable = true;
                }

                // RaycastAll returns hits in no guaranteed order, so when several selectable
                // objects are stacked, the last one visited wins.
                if(layerBit == raycastSelectorMask.value && rallypointPlaceable != null && rallypointPlaceable.isVisible) {
                    itemSelected = true;
                    item = hit.collider.transform.root.gameObject;
                }
            }
        }

        // terrainItem is not cleared per tap, so if this tap hit no terrain it still holds the
        // root from an earlier tap, and is null only before the first terrain hit.
        if(item == null) {
            item = terrainItem;
        }

        HandleRaycastResults();
    }

    void HandleRaycastResults()
    {
        GameDialogActions.Instance.HideAllDialogs();
        if(item != null) {
            MessageParams messageParams = new MessageParams();
            messageParams[PlaceableParam] = placeable;
            messageParams[ItemSelectedParam] = itemSelected;
            messageParams[ItemParam] = item;
            if(terrainSelected) {
                messageParams[HitPointParam] = terrainHitLoc;
            }
            // BroadcastMessage calls ShowUI on every component of the object and its children,
            // each receiving the same parameters.
            item.BroadcastMessage("ShowUI", messageParams);
        }
    }
}
