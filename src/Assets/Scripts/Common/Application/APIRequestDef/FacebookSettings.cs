using UnityEngine;

/// <summary>Defaults of a Facebook wall post (asset given to FacebookContainer).</summary>
public class FacebookSettings : ScriptableObject
{
	public string FBDefaultLink = "";
	public string FBDefaultPictureURL = "";
	public string FBDefaultName = "";
	public string FBDefaultCaption = "";
	public string FBDefaultLongDescription = "";
	public string FBDefaultShortDescription = "";
	public bool riskHtmlInPostPreview = false;
}
