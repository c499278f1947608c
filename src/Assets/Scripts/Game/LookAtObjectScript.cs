/*
 * Turns a set of transforms to face a stored point on the horizontal plane. It can also tilt other
 * transforms to match the ground normal below a probe transform. Update does this only on every
 * rotateEveryXFrames-th frame and eases each turn by snap, linear or spherical interpolation.
 */
using UnityEngine;
using System.Collections;

public class LookAtObjectScript : MonoBehaviour {
    public enum InterpolationType {
        SNAP,
        LERP,
        SLERP,
    }

	/// <summary>
	/// Copies the target's position once, so later movement of that target is not followed until
	/// the target is set again.
	/// </summary>
	public Transform lookAtTarget {
		set {
			lookAtPosition = value.position;
		}
	}

    /// <summary>
    /// Null means there is no target; Update then does nothing, including terrain orientation.
    /// </summary>
    public Vector3? lookAtPosition { private get; set; }

    [Range(0.01f, 100)]
    public float turnSpeed = 8f;
    public InterpolationType interpolationType = InterpolationType.LERP;
    public Transform[] items;
    public bool orientToTerrain = false;
    public Transform orientationRaycastTransform;
    public Transform[] itemsToOrient;
    /// <summary>
    /// Must be at least 1, because it is used as a modulus.
    /// </summary>
    public int rotateEveryXFrames = 4;
    private int timer = 0;
    WaitForSeconds wait = new WaitForSeconds(0.25f);

    void Start() {
    }

    static Vector3 down = Vector3.down;
    static Vector3 up = Vector3.up;

    // Update is called once per frame
    void Update() {

        // With the default of 4, the work runs on frames where timer was 0, 4, 8 and so on.
        if (timer++ % rotateEveryXFrames == 0) {
            if (!lookAtPosition.HasValue) {
                return;
            }

            foreach (Transform item in items) {
                Vector3 direction = lookAtPosition.Value - item.position;
                // Flattening keeps items upright. A point straight above or below gives a zero
                // vector, and that item is skipped.
                direction.y = 0f;
                direction.Normalize();

                if (direction == Vector3.zero) {
                    continue;
                }

                Quaternion lookRot = item.rotation;
                Quaternion desiredRotation = Quaternion.LookRotation(direction);

                if (lookRot == desiredRotation) {
                    continue;
                }

                switch (interpolationType) {
                    case InterpolationType.SNAP:
                        break;
                    case InterpolationType.LERP:
                        // The fraction turned per pass is turnSpeed times the frame time, clamped
                        // to 1. For example, 8 times 0.016 moves 12.8 percent of the way.
                        desiredRotation = Quaternion.Lerp(lookRot, desiredRotation, Mathf.Clamp01(turnSpeed * Time.deltaTime));
                        break;
                    case InterpolationType.SLERP:
                        desiredRotation = Quaternion.Slerp(lookRot, desiredRotation, Mathf.Clamp01(turnSpeed * Time.deltaTime));
                        break;
                    default:
                        break;
                }

                if (lookRot != desiredRotation) {
                    item.rotation = desiredRotation;
                }
            }

            if (orientToTerrain) {
                // orientationRaycastTransform must be set whenever orientToTerrain is on. The ray
                // tests every layer and reaches 100 units.
                Ray ray = new Ray(orientationRaycastTransform.position, orientationRaycastTransform.rotation * down);
                RaycastHit hit;
                Vector3 newUp = up;

                if (Physics.Raycast(ray, out hit, 100f)) {
                    newUp = hit.normal;
                    // Crossing the probe's right axis with the ground normal gives a forward
                    // vector lying in the ground plane. On flat ground with the probe's right
                    // equal to world right, this is world forward.
                    Vector3 forward = Vector3.Cross(orientationRaycastTransform.right, newUp);
                    Quaternion rot = Quaternion.identity;

                    Quaternion desired = Quaternion.LookRotation(forward, newUp);

                    foreach (Transform item in itemsToOrient) {
                        rot = item.rotation;
                        if (rot != desired) {
                            item.rotation = desired;
                        }
                    }
                }
            }
        }
    }

    IEnumerator LookAtCoroutine() {

        while (true) {

            yield return wait;

            if (!lookAtPosition.HasValue) {
                continue;
            }

            foreach (Transform item in items) {
                Vector3 direction = lookAtPosition.Value - item.position;
                direction.y = 0f;
                direction.Normalize();

                if (direction == Vector3.zero) {
                    continue;
                }

                Quaternion lookRot = Quaternion.LookRotation(direction);

                item.rotation = Quaternion.Slerp(item.rotation, lookRot, Mathf.Clamp01(turnSpeed * Time.deltaTime));
            }

            if (orientToTerrain) {
                Ray ray = new Ray(orientationRaycastTransform.position, orientationRaycastTransform.rotation * down);
                Vector3 newUp = up;
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 100f)) {
                    foreach (Transform item in itemsToOrient) {
                        newUp = hit.normal;
                        Vector3 forward = Vector3.Cross(orientationRaycastTransform.right, newUp);

                        item.rotation = Quaternion.LookRotation(forward, newUp);
                    }
                }
            }
        }
    }
}
