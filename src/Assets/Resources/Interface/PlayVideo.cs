/*
 * Plays the named movie full screen on a handheld device, with hidden controls and a black
 * background; nothing plays when the file name is null or empty.
 */
using UnityEngine;


[RequireComponent(typeof(UITexture))]
[RequireComponent(typeof(AudioSource))]
public class PlayVideo : MonoBehaviour 
{	
	private UITexture videoUItex;
	
	public string movieFilename;
	
	private AudioSource movieAS;
	
	private void Awake()
	{	
		videoUItex = GetComponent<UITexture>();
		movieAS = GetComponent<AudioSource>();
	}
	
	public float Play()
	{	
		float playbackTime = 0;
		if(!string.IsNullOrEmpty(movieFilename))
		{
			Handheld.PlayFullScreenMovie(movieFilename, Color.black, FullScreenMovieControlMode.Hidden);
		}
		return playbackTime;
	}
}
