/*
 * Moves a camera in response to touch callbacks. Two fingers zoom by shifting the camera along its
 * own vertical axis by the change in finger spread. One finger pans in world X and Z by the drag
 * since the last event. A step is dropped whenever it would reach a boundary object's position.
 * distance holds the last pinch spread, with -1 meaning no baseline yet, and touch holds the first
 * finger's previous screen position.
 */
using UnityEngine;
using System.Collections;

public class ZoomPan : Parent {
	public GameObject panCamera;
	public GameObject frontCollider;
	public GameObject backCollider;
	public GameObject leftCollider;
	public GameObject rightCollider;
	public GameObject topCollider;
	public GameObject bottomCollider;
	private float distance;
	private Vector2 touch;
	// Use this for initialization
	void Start () {
		distance = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public override void iPhoneTouchBegan (ArrayList touches, int fingerCount, int tapCount)
	{
		information = "Touch Began";
		
		//initialize distance to -1.0f to make sure 'zoom in' is triggered
		//as last distance since distance will be set to zero automatically when no touch
		//is detected any more
		distance = -1.0f;
		// Storing the first finger here gives the first one-finger move a starting point to
		// measure its drag from.
		touch = (Vector2)touches[0];
		if (fingerCount == 2) {
			Vector2 first = (Vector2)touches[0];
			Vector2 second = (Vector2)touches[1];
			// With two fingers down at Began, the spread is recorded at once and the first move
			// already zooms.
			distance = Vector2.Distance (first, second);
		}
	}	
	public override void iPhoneTouchMoved(ArrayList touches, int fingerCount, int tapCount) {
		
		if (fingerCount == 2) {
			Vector2 first = (Vector2)touches[0];
			Vector2 second = (Vector2)touches[1];

			float tempDist = Vector2.Distance (first, second);
			// A second finger added after a one-finger Began arrives with distance -1, so this
			// move only records the spread and does not zoom.
			if(distance == -1.0f) {
				distance = tempDist;
				return;
			}
			float zoomDist = tempDist - distance;
			// Mathf trig uses radians, so Sin(-45) is about -0.851: spreading the fingers from 100
			// to 140 pixels gives zoomDist 40 and zoomY about -1.70, moving the camera down its
			// local Y; zoomX is then forced to 0.
			float zoomX = Mathf.Cos(45f) * zoomDist/20f;
			float zoomY = Mathf.Sin(-45f) * zoomDist/20f;
			zoomX = 0f;
			float temp = panCamera.transform.position.y + zoomY;
			// The whole zoom step is dropped if the camera's predicted world Y would reach the
			// bottom or top boundary object's Y.
			if(temp <= bottomCollider.transform.position.y) {
				zoomX = 0.0f;
				zoomY = 0.0f;
			}
			if(temp >= topCollider.transform.position.y) {
				zoomX = 0.0f;
				zoomY = 0.0f;
			}
			panCamera.transform.Translate(-zoomX, zoomY, 0f);
			distance = tempDist;
		}
		else if(fingerCount == 1) {

			int move_left = 1; // this means left border
			int move_front = 1; //more than zero means front border
			// When the camera's yaw is within 89 to 91 degrees, both pan directions are inverted.
			if((panCamera.transform.rotation.eulerAngles.y <= 91.0f) &&
			   (panCamera.transform.rotation.eulerAngles.y >= 89.0f) ) {
				Debug.Log ("*********** Changing Directions **************");
				move_left = -(move_left);
				move_front = -(move_front);
			}


			Vector2 first = (Vector2)touches[0];
			first.y = 0f;
			Vector2 second = touch;
			second.y = 0f;
			// Screen X drag maps to world Z at 1/32 unit per pixel: if the finger moves from x 200
			// to 264 with no inversion, move_left becomes -1 and xMove is -2.
			if(second.x <= first.x) {
				//This means that the touch got less - means move right forward
				move_left = -move_left;

			}			
			float xDist = Vector2.Distance (second, first);
			float xMove = move_left * (xDist/32f);

			// The step is checked against the left boundary when moving toward negative Z and
			// against the right one otherwise, and is dropped entirely rather than clamped.
			if(move_left == -1) {
				if((panCamera.transform.position.z + xMove) <= leftCollider.transform.position.z) {
					xMove = 0.0f;
				}
			}
			else {
				if((panCamera.transform.position.z + xMove) >= rightCollider.transform.position.z) {
					xMove = 0.0f;
				}
			}
			
			panCamera.transform.Translate(0f, 0f, xMove, Space.World);

			first = (Vector2)touches[0];
			first.x = 0f;
			second = touch;
			second.x = 0;
			// Screen Y drag maps to world X, also at 1/32 unit per pixel, and is checked against
			// the front and back boundary objects.
			if(second.y >= first.y) {
				move_front = -move_front;
				
			}
			float yDist = Vector2.Distance(second, first);
			float yMove = move_front * (yDist/32f);
			
			if(move_front == -1) {
				if ((panCamera.transform.position.x + yMove) <= frontCollider.transform.position.x) {
					yMove = 0.0f;
				}
			}
			else {
				if ((panCamera.transform.position.x + yMove) >= backCollider.transform.position.x) {
					yMove = 0.0f;
				}
			}
			
			panCamera.transform.Translate(yMove, 0f, 0f, Space.World);
			// Only one-finger moves and Began update the stored position, so after a pinch the
			// next pan measures from the last one-finger point.
			touch = (Vector2)touches[0];

		}
	}
	
	public override void iPhoneTouchEnded(ArrayList touches, int fingerCount, int tapCount) {
		information = "Touch Ended";
		// The spread is reset to 0, not -1, so a two-finger move that comes without a new Began is
		// measured from 0.
		distance = 0.0f;
	}

	private void OnTriggerEnter() {
		print ("Collision Enter");
	}

}
