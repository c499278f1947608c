using System;

using UnityEngine;


/// <summary>
/// A skin option holds a set of skin profiles. Based on the current memory class we determine which skin profile to use
/// If a skin doesn't support a certain number of skin profiles it is most likely because the project doesn't support different memory classes. Usually
/// older projects won't have profiles. If it doesn't support 2 profiles, it is assumed to support 1 profile. If it doesn't support 1
/// profile, it is assumed to support 0 profiles 
/// </summary>
[Serializable]
public class SkinOption {
	public SkinProfile[] skinProfiles;

	public string GetSkinResourceLocation(MemoryClass memClass) {
		string skinProfileResourceId = string.Empty;
		
		// Only an exact memory class match counts, and the first one in array order wins. The
		// result is an empty string when none matches.
		foreach(SkinProfile skinProfile in this.skinProfiles) {
			if(skinProfile.IsProfileSupported(memClass)) {
				skinProfileResourceId = skinProfile.guiSkinResourceName;
				break;
			}
		}
		
		return skinProfileResourceId;
	}

	public SkinProfile GetSkinProfile(MemoryClass memClass) {
		// This sorts the serialized array in place, highest memory class first. The first profile
		// at or below memClass that has a resource name is then the highest one the device allows.
		Array.Sort(this.skinProfiles, new Comparison<SkinProfile>(this.SortSkinProfiles));

		foreach(SkinProfile skinProfile in this.skinProfiles) {
			if(skinProfile.IsProfileOrLowerSupported(memClass) && skinProfile.IsResourceNameSet()) {
				return skinProfile;
			} 
		}

		return null;
	}

	private int SortSkinProfiles(SkinProfile one, SkinProfile two) {
		// Subtracting the enum values gives a descending order. A zero result keeps the relative
		// order unspecified, because Array.Sort is not stable.
		int memoryClassDiff = two.memoryClass - one.memoryClass;
		
		// if they have the same class return immediatley
		if(memoryClassDiff == 0) {
			return 0;
		}

		return memoryClassDiff;
	}

}

[Serializable]
public class SkinProfile {
	public string profileName;
	public MemoryClass memoryClass;
	public string guiSkinResourceName;
	
	public bool IsResourceNameSet() {
		return !string.IsNullOrEmpty(this.guiSkinResourceName);
	}
	
	public bool IsProfileSupported(MemoryClass memClass) {
		return this.memoryClass == memClass;
	}

	public bool IsProfileOrLowerSupported(MemoryClass memClass) {
		return this.memoryClass <= memClass;
	}
}
