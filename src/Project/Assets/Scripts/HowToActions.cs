/*
 * Runs a how-to menu whose buttons play a bundled movie by index, open a document page under the
 * configured host, or go back. A clip plays on the video player object, which is switched on for
 * the clip and switched off by a coroutine after the duration Play returns. PlayVideoURL instead
 * passes a URL and the inspector settings to the platform movie player.
 */
using UnityEngine;
using Valtelor;

public class HowToActions : MonoBehaviour
{
	public PlayVideo videoPlayer;

	public string[] names;

	public bool showControls = false;
	public bool portrait = false;
	public bool landscape = true;
	public EtceteraAndroid.ScalingMode scaleMode = EtceteraAndroid.ScalingMode.AspectFit;
	public bool closeVideoOnTouch = true;

	public string overviewMovieURL;
	public string kickoffsMovieURL;
	public string diceMovieURL;
	public string fieldMovieURL;
	public string runsPassesMovieURL;

	public void Awake()
	{
		GameController.SetActiveRecursively(videoPlayer.gameObject, false);
	}

	public void OnClickVideo(string item)
	{
		Debug.Log("OnClickVideo " + item);

		int index = 0;
		// item is a numeric string that indexes names, so "2" plays names[2]; a non-number returns
		// without playing.
		bool got = int.TryParse(item, out index);

		if (got == false) return;

		videoPlayer.movieFilename = names[index];

		GameController.SetActiveRecursively(videoPlayer.gameObject, true);

		float duration = videoPlayer.Play();

		System.Collections.IEnumerator enumlator = HideVideoPlayer(duration);

		StartCoroutine(enumlator);
	}

	public void OnClickDocument(string name)
	{
		Debug.Log("OnClickDocument " + name);

		// For example, the name "rules.html" opens HostMachine +
		// "/game/fingerfootball/rules.html".
		string url = MenuManager.Instance.AppSettings.HostMachine + "/game/fingerfootball/"+name; 

		ValtelorIO.OpenURL(url);
	}

	public void OnClickBack()
	{
		Debug.Log("OnClickBack");

		MenuManager.Navigation.NavigateBack();
	}

	System.Collections.IEnumerator HideVideoPlayer(float duration)
	{
		yield return new WaitForSeconds(duration);

		GameController.SetActiveRecursively(videoPlayer.gameObject, false);
	}
	
	public void PlayVideoURL(string url)
	{
		EtceteraContainer.Instance.PlayMovie(url, showControls, landscape, portrait, scaleMode, closeVideoOnTouch);
	}
}
