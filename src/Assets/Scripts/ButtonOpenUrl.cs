/*
 * Opens the configured url through ValtelorIO when the button is clicked.
 */
using UnityEngine;
using Valtelor;

public class ButtonOpenUrl : MonoBehaviour
{
	public string url;
	
	public void OnClickOpenUrl()
	{
		ValtelorIO.OpenURL(url);		
	}
}
