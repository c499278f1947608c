/*
 * Polls Unity touches every frame and forwards them to the listeners. Positions of non-cancelled
 * touches are gathered into a list. The phase of the first touch alone picks Began, Moved or Ended
 * for each enabled listener, and a stationary first touch counts as moved when any other touch
 * moved. EnableTouchInput turns input back on after a 0.5 second Invoke delay, while
 * DisableTouchInput takes effect at once.
 */
using UnityEngine;
using System.Collections;

public class iPhoneTouchListner : MonoBehaviour {

	public Parent[] listners;
    public bool enableTouchInput;
    
	// Use this for initialization
	void Start () {
        // Start forces input on regardless of the inspector value.
        enableTouchInput = true;
		// Enabled simulateMouseWithTouches so that the project can be run in an editor 
		Input.simulateMouseWithTouches = true;
	}

	// Update is called once per frame
	void Update () {
        if (enableTouchInput == false) {
            return;
        }

		int fingerCount = 0;
		bool anyMoved = false;
		ArrayList touchesArray = new ArrayList();
		foreach(Touch touch in Input.touches) {
			if(touch.phase == TouchPhase.Canceled) {
				continue;
			}
			fingerCount++;
			if(touch.phase == TouchPhase.Moved) {
				anyMoved = true;
			}
			touchesArray.Add(touch.position);
		}
		if(fingerCount > 0) {
			Touch[] mytouches = Input.touches;
			// Input.touches[0] may be a cancelled touch left out of the list; then no branch
			// matches and no listener is called that frame.
			Touch first = mytouches[0];

			foreach (Parent listner in listners) {
                if(listner.isTouchEnabled == false) {
                    continue;
                }
				if((first.phase == TouchPhase.Began) && (first.phase != TouchPhase.Canceled)) {
					listner.iPhoneTouchBegan(touchesArray, fingerCount, first.tapCount);
				}
				else if(((first.phase == TouchPhase.Moved) || ((first.phase == TouchPhase.Stationary) && anyMoved)) && (first.phase != TouchPhase.Canceled)) {
					listner.iPhoneTouchMoved(touchesArray, fingerCount, first.tapCount);
				}
				else if((first.phase == TouchPhase.Ended) && (first.phase != TouchPhase.Canceled)) {
					listner.iPhoneTouchEnded(touchesArray, fingerCount, first.tapCount);
				}
			}
		}
	}

    void enableAllTouches() {
        enableTouchInput = true;
    }

    public void EnableTouchInput() {
        Invoke("enableAllTouches", 0.5f);
    }

    public void DisableTouchInput() {
        enableTouchInput = false;
    }
}
