/*
 * Every quarter second, raycasts downward and keeps transformToHover minimumHeight above the
 * ground it hits.
 */
using UnityEngine;
using System.Collections;

public class GenericHoverScript : MonoBehaviour {
	public Transform transformToHover;
	public Transform transformToRaycastFrom;
	public LayerMask hoverMask = 1;
	public float minimumHeight = 1f;
	public float rayDistance = 12f;
	public bool useTerrainSampling = false;

	Vector3 down = Vector3.down;
	Vector3 up = Vector3.up;

	WaitForSeconds wait = new WaitForSeconds(0.25f);

	void Awake() {
		StartCoroutine(HoverCoroutine());
	}

	IEnumerator HoverCoroutine() {
		while (true) {
			yield return wait;

			Transform mTrans = transformToRaycastFrom;

			if (mTrans == null) {
				mTrans = this.transform;
			}

			// Starting 100 above and adding 100 to the ray length finds ground up to rayDistance
			// below the origin, even ground the origin has sunk beneath.
			Ray ray = new Ray(mTrans.position + up * 100f, mTrans.rotation * down);

			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, rayDistance + 100f, hoverMask)) {
				if (useTerrainSampling) {

					// Assumes the hit collider carries a Terrain. SampleHeight is relative to the
					// terrain, so the terrain's transform height is added.
					Hover(hit.collider.GetComponent<Terrain>().SampleHeight(mTrans.position) + hit.transform.position.y);

				} else {

					Hover(hit);
				}
			}

		}
	}

	/// <summary>
	/// Replaces the whole position, so x and z also snap to the hit point; the height overload
	/// changes only y.
	/// </summary>
	protected virtual void Hover(RaycastHit hit) {
		if (transformToHover != null) {
			transformToHover.position = hit.point + up * minimumHeight;
		}
	}

	protected virtual void Hover(float height) {
		if (transformToHover != null) {
			Vector3 position = transformToHover.position;
			position.y = height + minimumHeight;
			transformToHover.position = position;
		}
	}
}
