using System.Collections;
using UnityEngine;

// The "AudioController" MenuMusicRemote posts "UpdateAudioClip" to: plays the background music on this object's
// AudioSource at the music volume the settings hold, loading it from "clipLoc" when the message names a location.
[RequireComponent(typeof(AudioSource))]
public class AudioController : MonoBehaviour
{
	void Awake()
	{
		GetComponent<MessageListener>().AddMessageAction("UpdateAudioClip", UpdateAudioClip);
	}

	void UpdateAudioClip(MessageParams msg)
	{
		string clipLoc = msg.GetParameter<string>("clipLoc");
		if (string.IsNullOrEmpty(clipLoc))
			Play(audio.clip);
		else
			StartCoroutine(LoadAndPlay(clipLoc));
	}

	IEnumerator LoadAndPlay(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
			Play(www.GetAudioClip(false, false, AudioType.UNKNOWN));
		else
			Debug.LogWarning("Background audio " + url + ": " + www.error);
	}

	void Play(AudioClip clip)
	{
		audio.clip = clip;
		audio.volume = PlayerPrefs.GetFloat(FFConstants.MUSIC_VALUE, 0.5f);
		audio.Play();
	}
}
