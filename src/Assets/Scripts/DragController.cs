/*
 * Turns single-touch EasyTouch drags into a movement vector and sends it by SendMessage to the
 * current drag target. The handlers are subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;

public class DragController : MonoBehaviour
{
	public Transform defaultDragObject;
	public Transform currentDragObject;
	public bool invert;
	
    [Range(0.01f, 10.0f)]
    public float sensitivity = 1.0f;
	
	void Start ()
	{
		EasyTouch.On_DragStart += OnDragStart;
        EasyTouch.On_Drag += OnDragContinue;
        EasyTouch.On_DragEnd += OnDragEnd;
	}
	
	void OnDestroy()
    {
        EasyTouch.On_DragStart -= OnDragStart;
        EasyTouch.On_Drag -= OnDragContinue;
        EasyTouch.On_DragEnd -= OnDragEnd;
    }
	
    private void OnDragStart(Gesture gesture)
    {
        // A multi-touch start does not fill in the default, so with no target already set, the
        // continuing drag sends nothing.
        if (gesture.touchCount > 1)
        {
            return;
        }

        if (currentDragObject == null)
        {
            currentDragObject = defaultDragObject;
        }
	}
	
	private void OnDragContinue(Gesture gesture)
	{
		if (currentDragObject != null)
		{
			
			Vector2 pos = gesture.deltaPosition;
			int deltaW = 1;
			if(invert)
			{
				deltaW *= -1;
			}
			// The screen delta maps to x and z. For example, a delta of (10,5) with sensitivity 1
			// and deltaTime 0.02 sends (0.2,0,0.1), or (-0.2,0,-0.1) when invert is on.
			currentDragObject.SendMessage("OnDragContinue", new Vector3( pos.x, 0.0f, pos.y) * sensitivity * Time.deltaTime * deltaW);
		}
	}

    private void OnDragEnd(Gesture gesture)
    {
        // Clearing the target lets the next drag fall back to the default unless something assigns
        // currentDragObject first.
        currentDragObject = null;
    }
}
