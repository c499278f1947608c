using UnityEngine;
using System.Collections.Generic;
using Prime31;
using Valtelor;
using Valtelor.Services.Responses.Common;

public class FacebookContainer : MonoBehaviour
{
	//Configuration Settings (see scrips: FacebookSettings.cs & FacebookEditor.cs)
	public FacebookSettings settings;
	
	private event System.Action logInSuccess;
	private event System.Action<P31Error> logInFailure;
	
	private event System.Action logOutEvent;

	private event System.Action<System.DateTime> didExtendTokenEvent;
	private event System.Action sessionInvalidateEvent;
	
	private event System.Action dialogCompleted;
	private event System.Action<string> dialogCompletedWithURL;
	private event System.Action dialogDidntComplete;
	private event System.Action<P31Error> dialogFailed;

	private event System.Action<object> receivedCustomRequest;
	private event System.Action<P31Error> customRequestFailed;

	public string prependDescription = string.Empty;
	
#region Properties
	//  Singleton
	private static FacebookContainer instance = null;
  	
	//  Session Valid
  	public bool IsSessionValid{ get{ return Prime31.FacebookAndroid.isSessionValid(); } }
  
	//  Web Token Set
  	public bool webTokenSet{ get; set; }
    
    //  Web Token
    public string AccessToken{ get{ return Prime31.FacebookAndroid.getAccessToken(); } }

	// Public method for static instance retrieval
    public static FacebookContainer Instance { get{ return instance; } }
	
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

    public System.Action LogInSuccess { set
    	{
    		if(value == null){
    			setLogInActionsToNull();
			}else{
            	this.logInSuccess = value;
			}
    	} 
  	}
  
    public System.Action<P31Error> LogInFailure { set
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

    public System.Action<System.DateTime> DidExtendTokenEvent { 
    	set { 
    		this.didExtendTokenEvent = value; 
  		} 
  	}
  	
    public System.Action SessionInvalidateEvent { 
    	set { 
    		this.sessionInvalidateEvent = value; 
  		} 
  	}

    public System.Action DialogCompleted { set
    	{
    		if(value == null){
    			setDialogActionsToNull();
			}else{
            	this.dialogCompleted = value;
			}
    	} 
  	}
  
    public System.Action<string> DialogCompletedWithURL { set
    	{
    		if(value == null){
    			setDialogActionsToNull();
			}else{
            	this.dialogCompletedWithURL = value;
			}
    	} 
  	}
  	
    public System.Action DialogDidntComplete { set
    	{
    		if(value == null){
    			setDialogActionsToNull();
			}else{
            	this.dialogDidntComplete = value;
			}
    	} 
  	}
  	
    public System.Action<P31Error> DialogFailed { set
    	{
    		if(value == null){
    			setDialogActionsToNull();
			}else{
            	this.dialogFailed = value;
			}
    	} 
  	}
  	
   	public System.Action<object> ReceivedCustomRequest { 
    	set { 
    		this.receivedCustomRequest = value; 
  		} 
  	}
  	
    public System.Action<P31Error> CustomRequestFailed { 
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
  	
	private void setDialogActionsToNull(){
		dialogCompleted = null;
		dialogCompletedWithURL = null;
		dialogDidntComplete = null;
		dialogFailed = null;
  	}
  	
  	private bool shouldntBeHere(){
  		return false;
  	}
	
#endregion
#region Event Handlers
	public void onLogInSuccess(){
		if(logInSuccess != null){
			logInSuccess();
		}
		LogInSuccess = null;
	}

	public void onLogInFailure( P31Error error ){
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

    public void onDidExtendTokenEvent( System.DateTime newExpiry ){
        if (didExtendTokenEvent != null){
            didExtendTokenEvent( newExpiry );
        }
        DidExtendTokenEvent = null;
    }

    public void onSessionInvalidateEvent(){
        if (sessionInvalidateEvent != null){
            sessionInvalidateEvent();
        }
        SessionInvalidateEvent = null;
    }

    public void onDialogCompleted(){
        if (dialogCompleted != null){
            dialogCompleted();
        }
        DialogCompleted = null;
    }

    public void onDialogCommpletedWithURL( string url ){
        if (dialogCompletedWithURL != null){
            dialogCompletedWithURL( url );
        }
        DialogCompletedWithURL = null;
    }

    public void onDialogDidntCompete(){
        if ( dialogDidntComplete != null ){
            dialogDidntComplete();
        }
        DialogDidntComplete = null;
    }

    public void onDialogFailed( P31Error error ){
        if (dialogFailed != null){
            dialogFailed( error );
        }
        DialogFailed = null;
    }

    public void onReceivedCustomRequest( object obj ){
        if (receivedCustomRequest != null){
            receivedCustomRequest( obj );
        }
        ReceivedCustomRequest = null;
    }

    public void onCustomRequestFailed( P31Error error ){
        if (customRequestFailed != null) {
            customRequestFailed( error );
        }
        CustomRequestFailed = null;
    }
	
#endregion
#region API

	public void performInit(){
	
		if(shouldntBeHere()){
			return;
		}

		FacebookCombo.init();

        FacebookManager.sessionOpenedEvent += onLogInSuccess;
        FacebookManager.loginFailedEvent += onLogInFailure;
        FacebookManager.reauthorizationSucceededEvent += onLogInSuccess;
        FacebookManager.reauthorizationFailedEvent += onLogInFailure;
        FacebookManager.dialogCompletedWithUrlEvent += onDialogCommpletedWithURL;
        FacebookManager.dialogFailedEvent += onDialogFailed;
        FacebookManager.graphRequestCompletedEvent += onReceivedCustomRequest;
        FacebookManager.graphRequestFailedEvent += onCustomRequestFailed;
        
        webTokenSet = false;
	}
	
	public void performFacebookLogout(System.Action onCompletion){
		
		if(shouldntBeHere()){
			return;
		}
		
		this.logOutEvent = onCompletion;
		FacebookCombo.logout();
	}
  	
	public void performPromptToShareToWall(string title, string message, System.Action positiveAction, System.Action negativeAction){
	
		if(shouldntBeHere()){
			return;
		}
		
		DialogManager.Instance.ShowChoice(
				title, 
				message, 
				false, false,
				LocalizationManager.Instance["Dialog.Choice.Positive.Yes"], 
				positiveAction,
				LocalizationManager.Instance["Dialog.Choice.Negative.No"], 
				negativeAction);
		
	}
	
  	public void performFacebookLogIn(System.Action onSuccess, System.Action<P31Error> onFailure ){
		
		if(shouldntBeHere()){
			return;
		}
		
		this.logInSuccess = onSuccess;
		this.logInFailure = onFailure;
		if(logInFailure == null){
			logInFailure = (error) => {
				DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.LoginFailed.FB.Title"], error.message);
			};
		}
		
		FacebookCombo.login();
		
	}
	
	private void GetInviteURL(int levelId, System.Action<APIRequest> onSuccess){
		
		InviteGameRequest request = new InviteGameRequest();
		request.GameLevelId = levelId;
		request.Latitude = LocationContainer.Instance.LastLatitude;
		request.Longitude = LocationContainer.Instance.LastLongitude;
		
		request.OnRequestBegin += (obj)=>{ DialogManager.Instance.ShowLoading(obj); };
        request.OnRequestEnd += (obj)=>{ DialogManager.Instance.HideLoading(obj); };
        request.OnRequestError += (obj)=>{ DialogManager.Instance.ShowAlert( LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"] ); };
        request.OnRequestFailed += (obj)=>{ 
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoInternet"], ()=>{}); 
		};
        request.OnRequestInvalid += (obj)=>{ 
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], ()=>{}); 
		};
		
		request.ExternalData = new APILoadingData(true, true, true, LocalizationManager.Instance["API.Load.FB.PreparePost"]);
		request.OnRequestCompletion += onSuccess;
		
		ValtelorAPI.Invite( request );
	}
	
	public void performShareLevelToWall(int gameLevelId, AssetData picture, string name, string caption, string description){
		
		if(shouldntBeHere()){
			return;
		}
		
		GetInviteURL(gameLevelId, (request)=>{
			
			InviteResponse inviteResponse = request.GetResponse<InviteResponse>();
				
			if(inviteResponse != null){
				
				//Successful invitecall to server
				if( inviteResponse.valid == true ){
					Debug.Log("Invite URL: " + inviteResponse.url.ToString());
					if(picture == null){
						performShareToWall( inviteResponse.url, string.Empty, name, caption, description );	
					}else{
						performShareToWall( inviteResponse.url, picture.thumbnailURL, name, caption, description );
					}

					ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Shared_FB, MenuManager.Instance.levelToPreview.gameLevelId);
				}
				
				//Failure for some reason
				else{
					
					DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.GetShareURL"], ()=>{ });
							
					if(!string.IsNullOrEmpty(inviteResponse.message)){
						Debug.Log(inviteResponse.message.ToString());
					}
					
				}
				
			}
		});
	}
	
	public void performShareLevelToWall(int gameLevelId, string pictureURL, string name, string caption, string description){
		
		if(shouldntBeHere()){
			return;
		}
		
		GetInviteURL(gameLevelId, (request)=>{
			
			InviteResponse inviteResponse = request.GetResponse<InviteResponse>();
				
			if(inviteResponse != null){
				
				//Successful invitecall to server
				if( inviteResponse.valid == true ){
					Debug.Log("Invite URL: " + inviteResponse.url.ToString());
					
					Instance.performShareToWall( inviteResponse.url, pictureURL, name, caption, description );
					
					ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Shared_FB, MenuManager.Instance.levelToPreview.gameLevelId);
				}
				
				//Failure for some reason
				else{
					
					DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.GetShareURL"], ()=>{ });
							
					if(!string.IsNullOrEmpty(inviteResponse.message)){
						Debug.Log(inviteResponse.message.ToString());
					}
					
				}
				
			}
		});
	}
	
	public void performShareToWall(string link, AssetData picture, string name, string caption, string description){
		
		if(shouldntBeHere()){
			return;
		}
		
		if(picture == null){
			performShareToWall( link, string.Empty, name, caption, description );	
		}else{
			performShareToWall( link, picture.thumbnailURL, name, caption, description );
		}
	}
	
  	public void performShareToWall(string link, string pictureURL, string name, string caption, string description){

		if(shouldntBeHere()){
			return;
		}
	  	
		var paramsDict = new Dictionary<string,string>();
		
		if( !string.IsNullOrEmpty( link )){
			paramsDict.Add( "link", link.ToString() );
			Debug.Log("Facebook Share - Link: " + link.ToString());
		}else{
			paramsDict.Add( "link", settings.FBDefaultLink.ToString() );
			Debug.Log("Facebook Share - Link: \"" + settings.FBDefaultLink.ToString() + "\" (Default)");
		}

		if( !string.IsNullOrEmpty( pictureURL )){
			paramsDict.Add( "picture", pictureURL.ToString() );
			Debug.Log("Facebook Share - PictureURL: " + pictureURL.ToString());
		}else{
			paramsDict.Add( "picture", settings.FBDefaultPictureURL.ToString() );
			Debug.Log("Facebook Share - PictureURL: \"" + settings.FBDefaultPictureURL.ToString() + "\" (Default)");
		}
		
		if( !string.IsNullOrEmpty( name )){
			paramsDict.Add( "name", name.ToString() );
			Debug.Log("Facebook Share - Name: " + name.ToString());
		}else{
			paramsDict.Add( "name", settings.FBDefaultName.ToString() );
			Debug.Log("Facebook Share - Name: \"" + settings.FBDefaultName.ToString() + "\" (Default)");
		}
		
		if( !string.IsNullOrEmpty( caption )){
			paramsDict.Add( "caption", caption.ToString() );
			Debug.Log("Facebook Share - Caption: " + caption.ToString());
		}else{
			paramsDict.Add( "caption", settings.FBDefaultCaption.ToString() );
			Debug.Log("Facebook Share - Caption: \"" + settings.FBDefaultCaption.ToString() + "\" (Default)");
		}
		
		if( !string.IsNullOrEmpty( description )){
			
			//Only show defaults if the strings are not empty
			string full = string.Empty;
			
			//Append settings
			string longD = " - ";
			string shortD = " - ";
			string linkD = " - ";
			
			if(settings.FBDefaultLongDescription.ToString().Equals(string.Empty))
				longD = string.Empty;
			if(settings.FBDefaultShortDescription.ToString().Equals(string.Empty))
				shortD = string.Empty;
			if(settings.FBDefaultLink.ToString().Equals(string.Empty))
				linkD = string.Empty;
			
			//Here we do different combinations if valid 
			if( settings.riskHtmlInPostPreview ){
				full = description + longD + settings.FBDefaultLongDescription.ToString();
			}else{
				string withLong = description + longD + settings.FBDefaultLongDescription.ToString();
				string withShort = description + shortD + settings.FBDefaultShortDescription.ToString();
				string withLink = description + linkD + settings.FBDefaultLink.ToString();
				
				if(withLong.Length > 269){
					if(withShort.Length > 269){
						if(withLink.Length > 269){
							full = description.ToString();	
						}else{
							full = withLink.ToString();	
						}
					}else{
						full = withShort.ToString();	
					}
				}else{
					full = withLong.ToString();	
				}
			}
			
			paramsDict.Add( "description", "\n" + full.ToString() );
			Debug.Log("Facebook Share - Description: " + full.ToString());
			
		}else{
		
			paramsDict.Add( "description", "\n" + settings.FBDefaultLongDescription.ToString() );
			Debug.Log("Facebook Share - Description: \"" + settings.FBDefaultLongDescription.ToString() + "\" (Defaults)");
			
		}

		
#if UNITY_ANDROID


        if ( IsSessionValid ){
        	performShowDialog( "stream.publish", paramsDict );
		}else{
        	
        	
        	System.Action<P31Error> failure = logInFailure;
        	
			if(failure == null){
				failure = (error) => {
					DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.LoginFailed.FB.Title"], error.message);
				};
			}

			performFacebookLogIn( ()=>{ performShareToWall( link, pictureURL, name, caption, description ); }, failure );
        	
		}
#endif
	}
	
  	public void performShowDialog( string dialogType, Dictionary<string,string> parameters ){
		
		if(shouldntBeHere()){
			return;
		}
  		
#if UNITY_ANDROID
		FacebookAndroid.showDialog( dialogType, parameters );
#endif
		
  	}

#endregion

	void log( string log ){
		Debug.Log( log );
	}
}
