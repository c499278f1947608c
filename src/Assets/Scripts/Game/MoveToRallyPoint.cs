/*
 * Moves a unit's rigidbody across the ground toward a target by setting its velocity, and can
 * brake it to a halt. Components are cached on every enable. MoveTowards and its wrappers steer,
 * Stop halts at once, and StartSlowdown decays velocity over several frames.
 */
using UnityEngine;
using System.Collections;

public class MoveToRallyPoint : MonoBehaviour {
    public LookAtObjectScript lookAtScript;
    public ForceMode forceMode;

    public float speed = 1f;
    public int moveEveryXFrames = 4;

    [Range(0.01f, 1f)]
    public float slowdownPercentage;

    public Vector3 rallyPosition;

    Transform myTransform;
    Rigidbody myRigidBody;
    UnitInfo myUnitInfo;
    GameObject myRallyPoint;
    int timer = 0;

    void OnEnable() {
        GetMyComponents();
    }

    void OnDisable() {
        StopCoroutine("MoveTowardsRallyPoint");
    }

    void GetMyComponents() {
        myTransform = transform;
        // Uses the legacy rigidbody accessor, so every movement call needs a Rigidbody on this
        // object.
        myRigidBody = rigidbody;
        myUnitInfo = GetComponent<UnitInfo>();
    }

    void SetMyRallyPointFromGlobal() {
    }

    void SetMyRallyPoint(GameObject rallyPoint) {
        myRallyPoint = rallyPoint;

        if (null != lookAtScript) {
            lookAtScript.lookAtTarget = myRallyPoint.transform;
        }

        // Stores a copy of the position, so rallyPosition does not follow the rally object
        // afterward.
        SetMyRallyPoint(rallyPoint.transform.position);
    }

    void SetMyRallyPoint(Vector3 position) {
        rallyPosition = position;
    }

    public GameObject GetMyRallyPoint() {
        return myRallyPoint;
    }

    IEnumerator MoveTowardsRallyPoint() {
        yield return new WaitForEndOfFrame();

        while (null != myRallyPoint) {
            Vector3 direction = myRallyPoint.transform.position - myTransform.position;
            direction.y = 0;
            direction.Normalize();

            myRigidBody.AddForce(direction * speed * Time.fixedDeltaTime, forceMode);

            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator Slowdown() {
        while (true) {
            // With 0.1, a speed of 10 becomes 9, then 8.1, and so on each frame. Unity's
            // approximate Vector3 equality ends the loop once the velocity is negligible.
            myRigidBody.velocity *= (1f - slowdownPercentage);
            yield return new WaitForEndOfFrame();

            if (myRigidBody.velocity == Vector3.zero) {
                break;
            }
        }
    }

    public void StartSlowdown() {
        StopCoroutine("MoveTowardsRallyPoint");
        StartCoroutine("Slowdown");
    }

	public void MoveTowards(Vector3 target){
		// The frame counter is shared by all the wrappers. With the default of 4, only every
		// fourth call changes velocity, and the others leave it as it was.
		if (timer++ % moveEveryXFrames == 0) {
			Vector3 direction = target - myTransform.position;
			direction.y = 0f;
			direction.Normalize();

			speed = myUnitInfo.MovementSpeed;
			// Overwrites the whole velocity, so any vertical speed is cleared. From the origin
			// toward (10,0,0) with MovementSpeed 3, this gives (3,0,0).
			myRigidBody.velocity = direction * speed;
		}
	}

	public void MoveTowardTargetUnit(GameObject target){
		MoveTowards(target.transform.position);
	}

	public void MoveTowardDeployment(GameObject rallypoint){
		MoveTowards(rallypoint.transform.position);
	}

	public void DisperseFromDeployment(GameObject rallypoint, Vector3 offset){
		MoveTowards(rallypoint.transform.position + offset);
	}

	public void Stop(){
		if(myRigidBody.velocity.sqrMagnitude != 0.0f){
			myRigidBody.velocity = Vector3.zero;
		}
	}
}
