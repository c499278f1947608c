/*
 * Wraps the TwitterCombo plugin behind one instance that survives scene loads. Awake keeps the
 * first instance, initialises the plugin with the key pair from settings and subscribes its
 * handlers to TwitterManager's login and request events. Callers register one callback per outcome
 * through write-only properties, then call Login or start a request. Each handler calls the stored
 * callback and then clears it, so a callback fires at most once per registration.
 */
using UnityEngine;
using Prime31;

public class TwitterContainer : MonoBehaviour
{
	//Configuration Settings (see scrips: TwitterSettings.cs)
	public TwitterSettings settings;
	
	private event System.Action twitterInitialized;
	private event System.Action<string> logInSuccess;
	private event System.Action<string> logInFailure;
	private event System.Action logOutEvent;
	private event System.Action<object> receivedCustomRequest;
	private event System.Action<string> customRequestFailed;
	
	public void performInit(){
	
		if(shouldntBeHere()){
			return;
		}

       // Runs inside Awake, so settings must be assigned on the component beforehand; if it is
       // null, this throws before DontDestroyOnLoad is reached.
       TwitterCombo.init( settings.apiKey, settings.apiKeySecret );
        
       // Each call adds another subscription, so a second call to performInit would make every
       // handler run twice per event.
       TwitterManager.loginSucceededEvent += onLogInSuccess;
       TwitterManager.loginFailedEvent += onLogInFailure;
       TwitterManager.requestDidFinishEvent += onReceivedCustomRequest;
       TwitterManager.requestDidFailEvent += onCustomRequestFailed;
  		
	}
	
#region Properties
	//  Singleton
	private static TwitterContainer instance = null;

	// Public method for static instance retrieval
    public static TwitterContainer Instance { get{ return instance; } }
	
#endregion
#region Events

	/******
	* MONOBEHAVIOUR Methods
	******/
    void Awake(){
    
        //Setup singleton
        if( instance != null && instance != this ) {
            Destroy( this.gameObject );
            return;
        } 
        instance = this;
        performInit();
        DontDestroyOnLoad( this.gameObject );
    }
		
#endregion
#region Setters

  	private bool shouldntBeHere(){
  		return false;
  	}
  	
  	/// <summary>
  	/// The result arrives later through onLogInSuccess or onLogInFailure, not as a return value.
  	/// </summary>
  	public void Login(){
  		TwitterCombo.showLoginDialog();
  	}
  	
	public string Username{
		get{
			return TwitterCombo.loggedInUsername();
		}
	}

    public System.Action TwitterInitialized { set
    	{
            this.twitterInitialized = value;
    	} 
  	}

    /// <summary>
    /// Login success and failure callbacks are paired: assigning null to either one clears both.
    /// </summary>
    public System.Action<string> LogInSuccess { set
    	{
    		if(value == null){
    			setLogInActionsToNull();
			}else{
            	this.logInSuccess = value;
			}
    	} 
  	}
  
    public System.Action<string> LogInFailure { set
    	{
    		if(value == null){
    			setLogInActionsToNull();
			}else{
            	this.logInFailure = value;
			}
    	} 
  	}

   	public System.Action LogOutEvent { 
    	set { 
    		this.logOutEvent = value; 
  		} 
  	}
  	
   	public System.Action<object> ReceivedCustomRequest { 
    	set { 
    		this.receivedCustomRequest = value; 
  		} 
  	}
  	
    public System.Action<string> CustomRequestFailed { 
    	set { 
    		this.customRequestFailed = value; 
  		} 
  	}
  	
#endregion
#region Local Methods
	
	private void setLogInActionsToNull(){
		logInSuccess = null;
		logInFailure = null;
  	}
	
#endregion
#region Event Handlers
	
	public void onLogInSuccess(string userName){
		if(logInSuccess != null){
			logInSuccess(userName);
		}
		// Clearing through the property drops both login callbacks, so a success also discards the
		// pending failure callback, and a failure discards the success callback.
		LogInSuccess = null;
	}

	public void onLogInFailure(string error ){
		if(logInFailure != null){
			logInFailure( error );
		}
		LogInFailure = null;
	}
	
	public void onLogOutEvent(){
        if (logOutEvent != null){
            logOutEvent();
        }
        LogOutEvent = null;
    }
	
	public void onTwitterInitialized(){
        if (twitterInitialized != null){
            twitterInitialized();
        }
        twitterInitialized = null;
    }

    public void onReceivedCustomRequest( object obj ){
        if (receivedCustomRequest != null){
            receivedCustomRequest( obj );
        }
        // Cleared after every response, so a caller must register again before each new request.
        ReceivedCustomRequest = null;
    }

    public void onCustomRequestFailed( string error ){
        if (customRequestFailed != null) {
            customRequestFailed( error );
        }
        CustomRequestFailed = null;
    }
	
#endregion
}
