/*
 * Manages the profile selection screen. Start labels one toggle per stored profile, OnEnable turns
 * on the toggle of the active profile, and the click handlers track which profile is selected for
 * the delete, edit and stats actions. Deletion goes through a confirmation dialog whose confirm
 * message returns to this object through its MessageListener.
 */
using UnityEngine;

[RequireComponent(typeof(MessageListener))]
public class ProfilesActions : MonoBehaviour 
{	
	public int activeProfileIndex = 0;
	public UIToggle[] profiles;
	public GameObject dialogPrefab;

	#region Private Fields
	MessageListener listener;
	UserData userData;
	#endregion

	#region MonoBehaviour
	public void Start()
	{
		listener = GetComponent<MessageListener>();
		listener.AddMessageAction("DeleteProfileConfirmed", onDeleteProfileConfirmed);
		
		userData = UserData.sharedUser();
		// Profiles beyond the number of toggles are skipped, and toggles with no matching profile
		// keep their label.
		if(userData.profileCount() > 0)
		{
			int i = 0;
			foreach(UserProfileData p in userData.profiles)
			{
				if(i >= profiles.Length)
				{
					break;
				}
				UIToggle toggle = profiles[i];
				UILabel label = toggle.GetComponentInChildren<UILabel>();
				label.text = p.pUserName;
				i++;
			}
		}
	}
	
	public void OnEnable()
	{
		// Unity calls OnEnable before Start on first activation, so userData may still be unset
		// here.
		if(userData == null)
			userData = UserData.sharedUser();
		
		activeProfileIndex = userData.getActiveProfileIndex();
		
		// A negative active index falls back to the first toggle; the index must also be below
		// profiles.Length or the lookup below throws.
		if(activeProfileIndex < 0)
			activeProfileIndex = 0;
		
		UserProfileData current = userData.GetActiveProfile();
		if(current.IsNotNull())
		{
			Synerex.Log.t("UserProfileData", "Found profile with the user name: {0}", current.pUserName);
		}
		
		profiles[activeProfileIndex].value = true;
	}
	
	private void onDeleteProfileConfirmed(MessageParams mp)
	{
		Debug.Log("onDeleteProfileConfirmed (profile: " + activeProfileIndex + ")");
	}
	
	public void OnClickProfile1()
	{
		// Each profile handler changes the index only when its toggle turns on.
		if(UIToggle.current.value)
		{
			Debug.Log("OnClickProfile1");
			activeProfileIndex = 0;
		}
	}
	
	public void OnClickProfile2()
	{
		if(UIToggle.current.value)
		{
			Debug.Log("OnClickProfile2");
			activeProfileIndex = 1;
		}
	}
	
	public void OnClickProfile3()
	{
		if(UIToggle.current.value)
		{
			Debug.Log("OnClickProfile3");
			activeProfileIndex = 2;
		}
	}
	
	public void OnClickProfile4()
	{
		if(UIToggle.current.value)
		{
			Debug.Log("OnClickProfile4");
		activeProfileIndex = 3;
		}
	}
	
	public void OnClickDelete()
	{
		Debug.Log("OnClickDelete (profile: " + activeProfileIndex + ")");
		
		MessageParams mp = new MessageParams("CreateDialog");
		mp["Prefab"] = dialogPrefab;
		mp["Message"] = "Are you sure you want to delete the profile, this cannot be undone?";
		// Names the message registered in Start, so a confirm that posts it reaches
		// onDeleteProfileConfirmed.
		mp["ConfirmMessage"] = "DeleteProfileConfirmed";
		MessengerService.Instance.PostMessage(mp);
	}
	
	public void OnClickEdit()
	{
		Debug.Log("OnClickEdit (profile: " + activeProfileIndex + ")");
	}
	
	public void OnClickStats()
	{
		Debug.Log("OnClickStats (profile: " + activeProfileIndex + ")");
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[(int)MenuIndex.PlayerStats], true);
	}
	
	public void OnClickBack()
	{
		MenuManager.Navigation.NavigateBack();
	}
	#endregion
}
