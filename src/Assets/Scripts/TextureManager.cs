/*
 * Keeps one scene-wide texture manager that picks normal or "@2x" resolution from the screen width
 * and loads pack textures from Resources by looking up pack image locations in a fixed map.
 * LoadPacks fills packTextures and defaultPackTexture, and UnloadPacks and the UnloadTexture
 * helpers release textures with Resources.UnloadAsset and clear the references. Awake must run
 * before LoadPacks, since it builds the map and the suffix.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextureManager : MonoBehaviour
{		
	public bool UseHighResolution = false;
	
	public Texture2D defaultPackTexture = null;
	
	public int HighResolutionWidthThreshold = 1024;
	public int HighResolutionMemoryThreshold = 768;
	
	private string resolutionAppend = string.Empty;
	
	public enum SceneType { STORY, MENU, GAME }
	public SceneType sceneType = SceneType.MENU;
	
	/// <summary>
	/// Set in Awake, so the last instance to wake replaces any earlier one.
	/// </summary>
	private static TextureManager instance = null;
	public static TextureManager Instance
	{
		get { return instance; }
	}
	
	#region BACKGROUNDS
	public Texture2D[] backgrounds = new Texture2D[3];
	
	#endregion
	
	#region PACK TEXTURES
	public Dictionary<string,Texture2D> packTextures = new Dictionary<string, Texture2D>();
	private Dictionary<string,string> packImageMap;

	#endregion
	
	void Awake()
	{	
		instance = this;
		
		Resources.UnloadUnusedAssets();
		
		// Example: a 1024-pixel-wide display meets the default threshold and gets "@2x", while an
		// 800-wide one gets no suffix.
		if(Screen.currentResolution.width >= HighResolutionWidthThreshold)
		{
			resolutionAppend = "@2x";
			UseHighResolution = true;
		}
		else
		{
			resolutionAppend = string.Empty;
			UseHighResolution = false;
		}
		
		// Keys are pack image locations as stored on a pack, and values are the paths passed to
		// Resources.Load.
		packImageMap = new Dictionary<string, string> ();
		packImageMap.Add("http://com.valtelor.stage.s3.amazonaws.com/media/2012/12/07/66582", "Textures/Packs/default");
		packImageMap.Add("http://com.valtelor.stage.s3.amazonaws.com/media/2012/11/21/11893", "Textures/Packs/default");
		
		switch(sceneType)
		{
			case SceneType.MENU:
			{
				break;
			}
			case SceneType.GAME:
			{
				break;
			}
		}
	}
	
	#region LOADING / UNLOADING STANDARD TEXTURES 
	
	// Use this for initialization
	void Start ()
	{	
	}
	#endregion
	
	void Destroy()
	{
		switch(sceneType)
		{
			case SceneType.MENU:
			{
				break;
			}
			case SceneType.GAME:
			{
				UnloadTextures(ref backgrounds);
				
				UnloadCharacters();
				break;
			}
		}
		// Runs for every scene type, after the GAME-only unloads.
		Resources.UnloadUnusedAssets();
	}
	
	
	#region LOAD / UNLOAD PACK TEXTURES
	
	public void LoadPacks()
	{
		
		int numPacks = MenuManager.Instance.profiles.currentProfile.packs.Count;
		packTextures.Clear ();
		for(int i = 0; i < numPacks; ++ i)
		{	
				Valtelor.DefaultGamePack pack = MenuManager.Instance.profiles.currentProfile.packs[i];
				// Stops once the index passes 5, so at most six packs are examined.
				if ( i > 5) {
						break;
				}
				// At high resolution textures are keyed by iconLocation, otherwise by
				// backgroundLocation. Null or unmapped locations are skipped, and two packs with
				// the same location make Dictionary.Add throw.
				if(UseHighResolution)
				{
						if(pack.iconLocation != null && packImageMap.ContainsKey(pack.iconLocation))
						{
								packTextures.Add(pack.iconLocation, Resources.Load(packImageMap[pack.iconLocation]) as Texture2D);
						}
				}
				else
				{
						if(pack.backgroundLocation != null && packImageMap.ContainsKey(pack.backgroundLocation))
						{
								packTextures.Add(pack.backgroundLocation, Resources.Load(packImageMap[pack.backgroundLocation]) as Texture2D);
						}
				}
		}

		// Example: with "@2x" this loads "Textures/Packs@2x/default@2x", and with no suffix it
		// loads "Textures/Packs/default".
		defaultPackTexture = Resources.Load(string.Format("Textures/Packs{0}/default{0}", resolutionAppend)) as Texture2D;
	}

	public void LoadStory(string name)
	{
	}
	
	public void LoadBackgrounds(string name)
	{
	}
	
	public void LoadLevelPreview(DefaultGameLevel level, bool isFromPacks)
	{	
	}
	
	public void LoadCompletedPackStory(DefaultGameLevel level, int selectedCharacter, int rescueCharacter, int nextRescueCharacter)
	{
		LoadCompletedDefaults();
	}
	
	void LoadCompletedDefaults()
	{
	}

	public void LoadCompletedGameStory(DefaultGameLevel level, int selectedCharacter)
	{
		LoadCompletedDefaults();
	}	
	
	#endregion
	
	#region UNLOADING
	
	public void UnloadPacks()
	{
		foreach(KeyValuePair<string, Texture2D> kvp in packTextures)
		{
			Resources.UnloadAsset(kvp.Value);
		}
		packTextures.Clear();		
		defaultPackTexture = null;
	}

	public void UnloadStory(string name)
	{
	}
	
	void UnloadCharacters()
	{
	}
	
	public void UnloadLevelPreview()
	{
	}
	
	public void UnloadLevelWinner()
	{
	}
	
	#endregion
	
	#region UNIVERSAL UNLOADING
	
	public void UnloadCompletedPackStory()
	{
	}
	
	public void UnloadTextures(ref Texture2D[] textures)
	{
		foreach(Texture2D texture in textures)
		{
			Resources.UnloadAsset(texture);
		}
		// Because the array is passed by ref, the caller gets a new array of the same length with
		// every slot null.
		textures = new Texture2D[textures.Length];
	}
	
	public void UnloadTexture(ref Texture2D texture)
	{
		Resources.UnloadAsset(texture);
		// Clears the caller's reference so the unloaded texture is not reached through it again.
		texture = null;
	}
	
	#endregion
}
