/*
 * Sets up a selectable tile that shows either a mascot or a league logo, each drawn twice: a
 * grey-tinted base and a full-colour highlight of the same image. League logos come from a
 * configuration image fetch, whose result arrives through FetchCallback.
 */
using UnityEngine;

using Valtelor;

using System;

public class SetupPlayerToggle : MonoBehaviour {
	
	public UILabel label;
	public string _leagueIndex;
	
	public UITexture league;
	public UITexture leagueHighlight;
	
	public UISprite mascot;
	public UISprite highlight;
	
	public Texture defaultLeagueTexture;
	
	public void SetupMascot(string name, string leagueIndex, string spriteName)
	{	
		_leagueIndex = leagueIndex;
		mascot.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(leagueIndex);
		mascot.spriteName = spriteName;
		// The 128 grey tint dims the base copy, while the highlight copy keeps full colour.
		mascot.color = new Color32(128,128,128,255);
	
		highlight.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(leagueIndex);
		highlight.spriteName = spriteName;
		highlight.color = new Color32(255,255,255,255);
		
		label.text = name;
	}
	
	/// <summary>
	/// Same as the three-argument overload, but the label text is left unchanged.
	/// </summary>
	public void SetupMascot(string leagueIndex, string spriteName)
	{	
		_leagueIndex = leagueIndex;
		mascot.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(leagueIndex);
		mascot.spriteName = spriteName;
		mascot.color = new Color32(128,128,128,255);
	
		highlight.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(leagueIndex);
		highlight.spriteName = spriteName;
		highlight.color = new Color32(255,255,255,255);
	}
	
	public void SetupLeague(string name, string leagueIndex)
	{	
		_leagueIndex = leagueIndex;
		ImageConfigOption option = SingletonScript<ValtelorConfigurationManager>.Instance.GetConfigOptionForKeyIndex("league_logo", leagueIndex) as ImageConfigOption;
		SingletonScript<ValtelorConfigurationManager>.Instance.FetchImageForOption(option, "league", FetchCallback);
		
		label.text = name;
	}
	
	private void FetchCallback(TextureFetchResponse response)
	{
		// The identifier must match the "league" tag passed to FetchImageForOption; an invalid
		// resource or a different tag falls back to defaultLeagueTexture.
		if (response.ResourceIsValid() && response.Identifier.Equals("league"))
		{
			league.mainTexture = response.Resource as Texture;
			leagueHighlight.mainTexture = response.Resource as Texture;
		}
		else
		{
			league.mainTexture = defaultLeagueTexture;
			leagueHighlight.mainTexture = defaultLeagueTexture;
		}
		
		// Tints are applied on both paths, after the texture has been chosen.
		league.color = new Color32(128,128,128,255);
		leagueHighlight.color = new Color32(255,255,255,255);
	}
	
	/// <summary>
	/// Same as SetupLeague(name, leagueIndex), but the label is left unchanged.
	/// </summary>
	public void SetupLeague(string leagueIndex)
	{	
		_leagueIndex = leagueIndex;

        ImageConfigOption option = SingletonScript<ValtelorConfigurationManager>.Instance.GetConfigOptionForKeyIndex("league_logo", leagueIndex) as ImageConfigOption;
		SingletonScript<ValtelorConfigurationManager>.Instance.FetchImageForOption(option, "league", FetchCallback);
	}
}
