using UnityEngine;
using System.Collections.Generic;

public class AtlasDPIScaler : MonoBehaviour
{
	private const int maxScale = 2;
	
	public UIAtlas[] referenceAtlases; // Atlases that you intend to replace with another atlases of higher scale
	public int baseDPI = 160; // Base android DPI for devices that have small resolutions
	
	[Range(1, 3)]
	public int editorScale = 2; // Scale to use in editor
	
	private Dictionary<UIAtlas, UIAtlas> atlasReferences;
	
	public int GetScale ()
	{
		return AtlasDPIScaler.maxScale;
	}
	
	// Replaces atlas references with the ones of the current scale
	public void Awake ()
	{
		// In the editor, replacements are cached first so they can be put back on quit.
		if (Application.isEditor)
		{
			// This must run before UpdateReferenceAtlases overwrites the replacements.
			CacheAtlasReferences();
		}
		
		UpdateReferenceAtlases();
	}
	
	public void OnApplicationQuit ()
	{
		if (Application.isEditor)
		{
			RestoreAtlasReferences();
		}
	}
	
	// Replaces atlas references with another atlases of higher scale
	private void UpdateReferenceAtlases ()
	{
		int scale = GetScale();
		
		foreach (UIAtlas atlas in referenceAtlases)
		{
			string atlasPath = string.Empty;
			
			// The highest scale is tried first. With scale 2 it loads "Name@2x", then "Name@1x",
			// and the first one found wins.
			for (int i = scale; i >= 1; i--)
			{
				atlasPath = string.Format("{0}@{1}x", atlas.name, i);
				
				if (atlas.replacement != null && atlas.replacement.name == atlasPath) // We already have reference for current scale level
					break;
				
				UIAtlas atlasReference = Resources.Load<UIAtlas>(atlasPath);
				if (atlasReference) // We've found atlas with current scale level, replace reference and stop searching
				{
					atlas.replacement = atlasReference;
					break;
				}
			}
			
			// If nothing was found, atlasPath holds the last name tried, the "@1x" one.
			if (atlas.replacement == null)
			{
				Debug.LogError(string.Format("Cannot find atlas '{0}' in any 'Resources' folder", atlasPath), this);
			}
		}
	}
	
	// Used to restore atlases references in editor, so Unity doesn't forget replacements
	private void CacheAtlasReferences ()
	{
		atlasReferences = new Dictionary<UIAtlas, UIAtlas>();
		
		foreach (UIAtlas atlas in referenceAtlases)
		{
			atlasReferences[atlas] = atlas.replacement;
		}
	}
	
	// Restores atlases references
	private void RestoreAtlasReferences ()
	{
		foreach (var atlasReference in atlasReferences)
		{
			atlasReference.Key.replacement = atlasReference.Value;
		}
	}
}
