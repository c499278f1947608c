/*
 * Zooms a camera by changing its field of view on EasyTouch pinch events, only in battlefield
 * mode, clamped between minZoom and maxZoom.
 */
using UnityEngine;

public class CameraPinchScript : MonoBehaviour {

	public bool invert = false;
	
	public Camera zoomCamera;
	

	[Range(0.01f,179.99f)]
	public float zoomSpeed = 0.5f;
	
	[Range(0.01f,179.99f)]
	public float minZoom = 40.0f;
	
	[Range(0.01f,179.99f)]
	public float maxZoom = 75.0f;
	
	void Start ()
	{
		// subscribe to events
		EasyTouch.On_PinchIn += OnPinchIn;
		EasyTouch.On_PinchOut += OnPinchOut;
		EasyTouch.On_PinchEnd += OnPinchEnd;
	}
	
	void OnDestroy()
	{
		// Removing the handlers on destroy stops the static events from calling into this object.
		EasyTouch.On_PinchIn -= OnPinchIn;
		EasyTouch.On_PinchOut -= OnPinchOut;
		EasyTouch.On_PinchEnd -= OnPinchEnd;
	}

	void OnPinchIn(Gesture gesture)
	{
		if(SetGameModeOnActive.gameMode ==  SetGameModeOnActive.GameMode.BATTLE_FIELD)
		{
			int	invertValue = 1;
			
			if(invert)
			{
				invertValue *= -1;
			}
			
			// Pinching in widens the view by deltaPinch × zoomSpeed degrees; invert flips the
			// direction.
			float newSize = zoomCamera.fieldOfView +( gesture.deltaPinch * zoomSpeed * invertValue);
			
			zoomCamera.fieldOfView = Mathf.Clamp(newSize, minZoom, maxZoom);
		}
	}
	void OnPinchOut(Gesture gesture)
	{
		if(SetGameModeOnActive.gameMode ==  SetGameModeOnActive.GameMode.BATTLE_FIELD)
		{
			int	invertValue = 1;
			
			if(invert)
			{
				invertValue *= -1;
			}
			float newSize = zoomCamera.fieldOfView -( gesture.deltaPinch * zoomSpeed * invertValue);
			
			zoomCamera.fieldOfView = Mathf.Clamp(newSize, minZoom, maxZoom);
		}
	}
	
	void OnPinchEnd(Gesture gesture)
	{
	}
	
	void OnDragContinue(Vector3 dragOffset)
	{
		// Pan distance scales with field of view: at 60° the offset is multiplied by 0.6, so wider
		// views pan further.
		zoomCamera.transform.position += dragOffset * (zoomCamera.fieldOfView / 100.0f);
	}
}
