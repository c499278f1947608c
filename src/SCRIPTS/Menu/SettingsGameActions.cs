/*
 * Loads game preferences from PlayerPrefs into sliders and toggles when the page is shown, tracks
 * selections in fields while it is open, and saves them only in OnClickBack. Music volume and
 * tutorials work differently: the music slider sets audio source volumes live, and tutorial
 * choices go straight to TutorialContainer.
 */
using UnityEngine;

public class SettingsGameActions : MonoBehaviour 
{
	public UISlider soundEffectsSlider;
	public UISlider musicSlider;
	
	public UIToggle plays05;
	public UIToggle plays10;
	public UIToggle plays15;
	public UIToggle plays20;
	
	public UIToggle playsOffense;
	public UIToggle playsDefense;
	
	public UIToggle tutorialsEnabled;
	public UIToggle tutorialsDisabled;
	
	public int playsPerQuarter;
	public string playCalls;
	
	public GameObject[] musicObjects;
	
	private bool init = true;
	
	public void OnShow()
	{
		// Defaults when nothing is stored: 5 plays, sound 0.65, music 0.5, Offense.
		if(PlayerPrefs.HasKey ("PLAYS_PER_PERIOD"))
		{
			playsPerQuarter = PlayerPrefs.GetInt ("PLAYS_PER_PERIOD");
		}
		else
		{
			playsPerQuarter = 5;
		}
		
		// Any stored value other than 5, 10 or 15 selects the 20 toggle.
		switch(playsPerQuarter)
		{
			case 5:
				plays05.value = true;
				break;
			case 10:
				plays10.value = true;
				break;
			case 15:
				plays15.value = true;
				break;
			default:
				plays20.value = true;
				break;	
		}
		
		float soundEffectsValue = 0.65f;
		if(PlayerPrefs.HasKey ("SOUND_VALUE"))
		{
			soundEffectsValue = PlayerPrefs.GetFloat ("SOUND_VALUE");
		}
		
		soundEffectsSlider.value = soundEffectsValue;
		
		float musicValue = .5f;
		if(PlayerPrefs.HasKey ("MUSIC_VALUE"))
		{
			musicValue = PlayerPrefs.GetFloat ("MUSIC_VALUE");
		}
		
		musicSlider.value = musicValue;
		
		// Only the exact string "Defense" selects defense; a missing or different value falls back
		// to Offense.
		if(PlayerPrefs.GetString ("PLAY_CALL") == "Defense")
		{
			playCalls = "Defense";
			playsDefense.value = true;
		}
		else
		{
			playCalls = "Offense";
			playsOffense.value = true;
		}
		
		if(TutorialContainer.AreTutorialsEnabled())
		{
			tutorialsEnabled.value = true;
		}
		else
		{
			tutorialsDisabled.value = true;
		}
		
		init = false;
	}
	
	/// <summary>
	/// The value check ignores the event from a toggle being switched off, so only the newly
	/// selected option sets the field.
	/// </summary>
	public void OnClick5()
	{
		if(UIToggle.current.value)
		{
			Debug.Log ("OnClick5");	
			playsPerQuarter = 5;
		}
	}
	
	public void OnClick10()
	{
		if(UIToggle.current.value)
		{
			Debug.Log ("OnClick10");	
			playsPerQuarter = 10;
		}
	}
	
	public void OnClick15()
	{
		if(UIToggle.current.value)
		{
			Debug.Log ("OnClick15");	
			playsPerQuarter = 15;
		}
	}
	
	public void OnClick20()
	{
		if(UIToggle.current.value)
		{
			Debug.Log ("OnClick20");	
			playsPerQuarter = 20;
		}
	}
	
	public void OnClickOffense()
	{
		if(UIToggle.current.value)
		{
			Debug.Log ("OnClickOffense");
			playCalls = "Offense";	
		}
	}
	
	public void OnClickDefense()
	{
		if(UIToggle.current.value)
		{
			Debug.Log ("OnClickDefense");
			playCalls = "Defense";	
		}
	}
	
	/// <summary>
	/// Sets each music object's AudioSource volume straight from the slider; objects without an
	/// AudioSource are skipped.
	/// </summary>
	public void OnChangeMusic()
	{
		if(musicObjects != null && musicObjects.Length > 0)
		{
			foreach(GameObject go in musicObjects)
			{
				AudioSource source = go.GetComponent<AudioSource>();
				if(source != null)
				{
					source.volume = musicSlider.value;
				}	
			}
		}
	}
	
	/// <summary>
	/// The only place in this class that writes these settings to PlayerPrefs.
	/// </summary>
	public void OnClickBack()
	{
		Debug.Log ("OnClickBack");
		Debug.Log ("soundEffects: " + soundEffectsSlider.value);
		Debug.Log ("music: " + musicSlider.value);
		Debug.Log ("playsPerQuarter: " + playsPerQuarter);
		PlayerPrefs.SetInt ("PLAYS_PER_PERIOD", playsPerQuarter);
		PlayerPrefs.SetString ("PLAY_CALL", playCalls);
		PlayerPrefs.SetFloat ("SOUND_VALUE", soundEffectsSlider.value);
		PlayerPrefs.SetFloat ("MUSIC_VALUE", musicSlider.value);
	}
	
	private void ToggleTutorials(bool toggle)
	{
		TutorialContainer.SetTutorialsEnabled(toggle);
	}
	
	public void EnableTutorials()
	{
		ToggleTutorials(true);
	}
	
	public void DisableTutorials()
	{
		ToggleTutorials(false);
	}
}
