/*
 * Keeps a running play-time total that starts from two stored values. Each frame it advances the
 * total and shows the sum on a label as minutes:seconds.
 */
using UnityEngine;

public class GameTimer : MonoBehaviour {
	
	public UILabel label;
	public float time;
	private float modifier = 1;

	public float SessionTime{
		get{ 
			return time + previous;
		}
	}

	private float previous;
	// Use this for initialization
	void Start () {
		time = BGUtilities.GetCurrentTimePlayed();
		previous = BGUtilities.GetTimePlayed ();
	
	}
	
	// Update is called once per frame
	void Update () {
		time += Time.deltaTime * modifier;
		label.text = ConvertTimeForDisplay(SessionTime);
	}
	
	/// <summary>
	/// Minutes do not wrap at the hour: 125.7 seconds shows as "02:05", and 3700 seconds shows as
	/// "61:40".
	/// </summary>
	private string ConvertTimeForDisplay(float timeVal)
	{
		string timeFormat = "{0}:{1}";
		int seconds = Mathf.FloorToInt (timeVal%60);
		int minutes = Mathf.FloorToInt (timeVal/60);
		string ret = string.Format (timeFormat, minutes.ToString("00"),seconds.ToString ("00"));
		return ret;
	}
}
