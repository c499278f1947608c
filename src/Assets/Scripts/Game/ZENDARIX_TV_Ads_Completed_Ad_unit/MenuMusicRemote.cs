/*
 * On start, posts a delayed "UpdateAudioClip" message that carries bgSoundURL under "clipLoc" when
 * it is set.
 */
using System;
using UnityEngine;
using Valtelor;
using Extensions=global::Extensions;
using Object=System.Object;

public class MenuMusicRemote : MonoBehaviour
{
	public string bgSoundURL;
	
	// Use this for initialization
	void Start()
	{
	updateBGAudio();
	}
	
	void updateBGAudio()
	{
		changeBGAudio(bgSoundURL);
	}
	
	
	void changeBGAudio(string selection){
		MessageParams changeAudioParams = new MessageParams("UpdateAudioClip");
		// A null or empty URL still posts the message, only without the clipLoc key.
		if(!String.IsNullOrEmpty(selection)){
			changeAudioParams["clipLoc"] = selection; //Settable bg_url
		}
		Debug.Log("Posting update bg audio call to AudioController.");
		MessengerService.Instance.PostDelayedMessage(changeAudioParams, 0.1f);
	}
}
