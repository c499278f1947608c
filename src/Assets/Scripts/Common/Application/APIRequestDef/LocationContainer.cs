/*
 * Exposes the device's last reported latitude and longitude from Unity's Input.location, plus a
 * persisted flag for whether location is enabled, through one instance that survives scene loads.
 * Awake keeps the first instance and calls the start method. OnApplicationQuit calls the stop
 * method. LocationManager writes the enabled flag after checking the user's permission.
 */
using UnityEngine;

public class LocationContainer : MonoBehaviour
{
	public bool debug = false;
	
#region Properties
	
	//  Singleton
	private static LocationContainer instance = null;
	
	// Public method for static instance retrieval
    public static LocationContainer Instance { get{ return instance; } }
    
    public float LastLatitude { get { 
			if(shouldntBeHere()){
				if(debug)
					Debug.Log("LocationContainer - No Manager Latitude: 0.0f");
				return 0;
			}
			if(debug)
				Debug.Log("LocationContainer - LocationManager Latitude: " + Input.location.lastData.latitude.ToString());
        	// Reads the cached last fix from Input.location; nothing here starts the service, so
        	// the value only follows the device once LocationManager has started it.
        	return Input.location.lastData.latitude; 
		} }

	public float LastLongitude { get { 
			if(shouldntBeHere()){
				if(debug)
					Debug.Log("LocationContainer - No Manager Longitude: 0.0f");
				return 0;
			}
			if(debug)
				Debug.Log("LocationContainer - LocationManager Longitude: " + Input.location.lastData.longitude.ToString());
        	return Input.location.lastData.longitude; 
		} }
        
       	public bool LocationsEnabled { 
		get { 
			// Stored in PlayerPrefs as an int so it persists between sessions; a missing key
			// defaults to 0, so the flag reads false until something sets it.
			return (PlayerPrefs.GetInt("LocationEnabled", 0) > 0);
		}
		set{
			PlayerPrefs.SetInt("LocationEnabled", value == true ? 1 : 0);
		}
	}
		
#endregion
#region Events

	/******
	* MONOBEHAVIOUR Methods
	******/
    void Awake(){
    
        //Setup singleton
        if( instance != null && instance != this ) {
            // A duplicate created by reloading a scene is removed with its whole GameObject, so
            // Instance keeps pointing at the first one.
            Destroy( this.gameObject );
            return;
        } 
        instance = this;
        beginUpdatingLocation();
        DontDestroyOnLoad( this.gameObject );
    }
    
     //Quit location
    void OnApplicationQuit(){
    	stopUpdatingLocation();
    }
		
#endregion
#region Local Methods

  	private bool shouldntBeHere(){
  		return false;
  	}
  	
#endregion
#region API

	public void beginUpdatingLocation(){
		Debug.Log("Trying to start iOS CoreLocation");
		
		if(shouldntBeHere()){
			return;
		}
		
		Debug.Log("Passed 'shouldNotBeHere'...");
	}
	
	public void stopUpdatingLocation(){
	
		if(shouldntBeHere()){
			return;
		}
	}

#endregion
}
