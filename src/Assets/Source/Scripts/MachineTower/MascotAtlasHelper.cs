/*
 * Singleton holding per-league mascot data built from the configuration manager. It keeps the
 * active league indices, per-league mascot counts and generated names, and instantiated UIAtlas
 * objects whose textures are downloaded. Init runs three steps in a fixed order, because the later
 * steps iterate the active list the first one builds, and it runs again each time the master
 * configuration loads. Downloads return through FetchCallback, routed by an "m_" or "mb_" prefix
 * on the league index. A failed download removes that league's atlas so the getters fall back to
 * default resources, and a failed mascot atlas also resets its names to defaultMascotCount.
 */
using System.Collections.Generic;
using Valtelor;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

public sealed class MascotAtlasHelper : SingletonScript<MascotAtlasHelper>
{
    /// <summary>
    /// Looked up with Shader.Find on every sync, and a new Material is built per league each time.
    /// </summary>
    public string mascotShaderName = "Unlit/Transparent Colored";
    public string mascotBannerShaderName = "Unlit/Transparent Colored";

    private LeagueMascotAtlases mascotAtlas = null;

    private LeagueMascotBannerAtlases mascotBannerAtlas = null;

    /// <summary>
    /// Maximum mascot count 
    /// </summary>
    public int maxMascotCount = 16;

    /// <summary>
    /// Used when a league has no "league_mascot_count" option and when its mascot atlas download
    /// fails.
    /// </summary>
    public int defaultMascotCount = 4;

    private LeagueMascotCounts mascotCountsPerLeague;

    /// <summary>
    /// Number of league items that are active.
    /// </summary>
    public int activeLeagueCount;

    /// <summary>
    /// List of the active index values.
    /// </summary>
    public List<string> activeLeagueIndicies;

    /// <summary>
    /// Mascot Dictionary
    /// Key: League.index
    /// Value: Mascot Names
    /// </summary>
    private LeagueMascotNames mascotNames;

    private string selectedLeagueIndex;

    /// <summary>
    /// The selected index for league.
    /// </summary>
    public string SelectedLeagueIndex
    {
        get { return selectedLeagueIndex; }
        // An inactive league is replaced by the next entry of activeLeagueIndicies, wrapping at
        // the end, until an active one is found. For example, with active ["0","2","3"] and value
        // "1", IndexOf gives -1 and the index becomes 0, so "0" is tested next. Callers need at
        // least one active league for this to end.
        set
        {
            bool loop = false;

            while (loop == false)
            {
                var inActiveTest = SingletonScript<ValtelorConfigurationManager>.Instance.GetConfigOptionForKeyIndex("league_active", value) as BoolConfigOption;
                if (inActiveTest)
                    loop = true;
                else
                {
                    var index = activeLeagueIndicies.IndexOf(value);
                    if (index >= activeLeagueIndicies.Count - 1)
                        index = 0;
                    else
                        index += 1;

                    value = activeLeagueIndicies[index];
                }
            }

            selectedLeagueIndex = value;
            // Pushes the chosen league into the configuration manager's "LeagueInfoGroup"
            // selection.
            SingletonScript<ValtelorConfigurationManager>.Instance.SetSelectedIndexForGroup("LeagueInfoGroup", selectedLeagueIndex);
        }
    }
    #region init atlas
    /// <summary>
    /// Syncs the materials with leagues.
    /// </summary>
    private void SyncMaterialsWithLeagues ()
    {
        if (mascotAtlas.IsNull())
            mascotAtlas = new LeagueMascotAtlases ();

        //fetch atlas sprites for each league
        for (int i = 0; i < activeLeagueCount; i++) 
        {
            var leagueIndex = activeLeagueIndicies[i];
            // The prefab is instantiated only for leagues missing from the dictionary and parented
            // under this singleton.
            if (!mascotAtlas.ContainsKey (leagueIndex)) 
            {
                mascotAtlas [leagueIndex] = (Object.Instantiate (Resources.Load ("ConfigMascotAtlas")) as GameObject).GetComponent<UIAtlas> ();
                mascotAtlas [leagueIndex].transform.name = "MascotAtlas" + leagueIndex;
                mascotAtlas[leagueIndex].transform.parent = this.transform;
            }

            // The material is replaced before the fetch; its texture is set later in
            // FetchCallback.
            mascotAtlas [leagueIndex].spriteMaterial = new Material (Shader.Find (mascotShaderName));

            var atlasImageOption = SingletonScript<ValtelorConfigurationManager>.Instance.GetConfigOptionForKeyIndex ("atlas_mascot", leagueIndex) as ImageConfigOption;
            
            // The identifier carries the league, e.g. league "3" gives "m_3", which FetchCallback
            // splits back into "3".
            SingletonScript<ValtelorConfigurationManager>.Instance.FetchImageForOption (atlasImageOption, "m_" + leagueIndex, FetchCallback);
            
        }
        
        //Fecth Banner Atlas
        if (mascotBannerAtlas.IsNull())
            mascotBannerAtlas = new LeagueMascotBannerAtlases ();

        //fetch banner atlas sprites for each league
        for (int i = 0; i < activeLeagueCount; i++) 
        {
            var leagueIndex = activeLeagueIndicies[i];
            if (!mascotBannerAtlas.ContainsKey (leagueIndex)) 
            {
                mascotBannerAtlas [leagueIndex] = (Object.Instantiate (Resources.Load ("ConfigMascotBannerAtlas")) as GameObject).GetComponent<UIAtlas> ();
                mascotBannerAtlas [leagueIndex].transform.name = "MascotBannerAtlas" + leagueIndex;
                mascotBannerAtlas [leagueIndex].transform.parent = this.transform;
            }
            
            mascotBannerAtlas [leagueIndex].spriteMaterial = new Material (Shader.Find (mascotBannerShaderName));
            var atlasImageOption = SingletonScript<ValtelorConfigurationManager>.Instance.GetConfigOptionForKeyIndex ("atlas_mascot_banner", leagueIndex) as ImageConfigOption;
            
            SingletonScript<ValtelorConfigurationManager>.Instance.FetchImageForOption (atlasImageOption, "mb_" + leagueIndex, FetchCallback);
        }

        
    }

    /// <summary>
    /// Syncs league active count and resolves to an indexed list for simplicities sake.
    /// </summary>
    private void SyncLeagueActiveCount ()
    {
        activeLeagueIndicies = new List<string>();
        // Every index key of "league_active" is checked, and only those whose option is true are
        // kept, in the order returned.
        var values = SingletonScript<ValtelorConfigurationManager>.Instance.GetIndexValuesForKey ("league_active");

        activeLeagueCount = 0;
        foreach (var val in values) 
        {
            var inActiveTest = SingletonScript<ValtelorConfigurationManager>.Instance.GetConfigOptionForKeyIndex("league_active", val) as BoolConfigOption;
            if (inActiveTest) 
            {
                activeLeagueCount ++;
                activeLeagueIndicies.Add (val);
            }
        }

        // Resetting both dictionaries makes SyncMaterialsWithLeagues build atlases for the current
        // active set only.
        mascotAtlas = new LeagueMascotAtlases ();
        mascotBannerAtlas = new LeagueMascotBannerAtlases ();
    }

    private void SyncMascotCountsAndNames()
    {
        mascotCountsPerLeague = new LeagueMascotCounts();
        mascotNames = new LeagueMascotNames ();

        // per active league: "league_mascot_count" mascots (at most maxMascotCount) named mascot01, mascot02, ...
        foreach (var leagueIndex in activeLeagueIndicies)
        {
            var countOption = SingletonScript<ValtelorConfigurationManager>.Instance.GetConfigOptionForKeyIndex("league_mascot_count", leagueIndex) as LongConfigOption;
            // For example, an option of 20 gives Min(20, 16) = 16 names, mascot01 to mascot16; a
            // missing option gives defaultMascotCount.
            int count = countOption == null ? defaultMascotCount : (int)System.Math.Min(countOption.Value, maxMascotCount);
            mascotCountsPerLeague[leagueIndex] = count;
            BetterList<string> names = new BetterList<string>();
            for (int i = 1; i <= count; i++)
                names.Add("mascot" + i.ToString().PadLeft(2, '0'));
            mascotNames[leagueIndex] = names;
        }

    }


    /// <summary>
    /// Fetchs the callback in which to process images after they have been fetched and cached
    /// </summary>
    /// <param name="response">Response.</param>
    private void FetchCallback (TextureFetchResponse response)
    {
        if (response.Identifier.StartsWith ("m_")) 
        {
            // Takes the text after the first underscore, so league indices must not themselves
            // contain '_'.
            var leagueKey = response.Identifier.Split('_')[1];
            
            
            if (response.ResourceIsValid()) 
            {                
                mascotAtlas[leagueKey].spriteMaterial.SetTexture("_MainTex", response.Resource);
            }
            else
            {
                // After removal, GetMascotUIAtlasForLeague returns DefaultMascotAtlas, and the
                // names become mascot01 to mascot04 with the default count of 4.
                mascotAtlas.Remove(leagueKey);
                mascotCountsPerLeague[leagueKey] = defaultMascotCount;
				
				BetterList<string> MascotToSort = new BetterList<string>();
				for (int i = 1; i <= defaultMascotCount; i++) 
				{
					var sNumber = i.ToString().PadLeft(2, '0');
					MascotToSort.Add("mascot" + sNumber);
				}
				
				mascotNames[leagueKey]= MascotToSort;
            }
        }
        else if (response.Identifier.StartsWith ("mb_")) 
        {
            var leagueKey = response.Identifier.Split('_')[1];
            
            if (response.ResourceIsValid()) 
            {                
                mascotBannerAtlas[leagueKey].spriteMaterial.SetTexture("_MainTex", response.Resource);
            }
            else
            {
                // A banner failure only drops the banner atlas; mascot counts and names are left
                // as they were.
                mascotBannerAtlas.Remove(leagueKey); 
            }
        }
    }
    #endregion

#region OVERRIDES
	/// <summary>
	/// Builds everything once, then rebuilds on every master configuration load; the lambda ignores
	/// its processor argument.
	/// </summary>
	protected override void InternalInit ()
	{
        Init();
        SingletonScript<ValtelorConfigurationManager>.Instance.onMasterConfigurationLoaded += processor => Init();
	}
	public override void Init ()
	{
		base.Init ();

        SyncLeagueActiveCount();
        SyncMascotCountsAndNames();
        SyncMaterialsWithLeagues();
	}	
#endregion


	#region static mascot info methods
	public int MascotCount(string leagueIndex)
	{
		// The count is the size of the names list, which FetchCallback may have shrunk to
		// defaultMascotCount.
		if(mascotNames.ContainsKey(leagueIndex))
			return mascotNames[leagueIndex].size;
        return 0;
	}

	public BetterList<string> GetNames(string leagueIndex)
	{
		if(mascotNames.ContainsKey(leagueIndex))
			return mascotNames[leagueIndex];
        return new BetterList<string>();
	}

    public string GetRandomLeagueIndex()
    {
        // Integer Random.Range excludes the maximum, so this returns a position from 0 to
        // activeLeagueCount - 1 as a string, not an entry taken from activeLeagueIndicies.
        return Random.Range (0, activeLeagueCount).ToString();
    }

	public string GetRandomMascotName(string leagueIndex)
	{
		if(mascotNames.ContainsKey(leagueIndex))
		{
			// The exclusive upper bound keeps nextIndex within the names list.
			var nextIndex = Random.Range(0, MascotCount(leagueIndex));
			return mascotNames[leagueIndex][nextIndex];
		}
        // Unknown leagues fall back to the first generated name.
        return "mascot01";
	}
	#endregion

	public int GetMascotIndexByName (string leagueIndex, string name)
	{
		if (mascotNames.ContainsKey (leagueIndex)) 
		{
			var mascotIndex = mascotNames [leagueIndex].IndexOf(name);
			// A name that is not found maps to 0, the same as the first mascot.
			if(mascotIndex == -1)
				mascotIndex = 0;
			
			return mascotIndex;
		}
        return 0;
	}

    internal UIAtlas GetMascotUIAtlasForLeague(string leagueIndex)
    {
        // Leagues without a live atlas load the default atlas from Resources on every call.
        if (mascotAtlas.ContainsKey(leagueIndex))
            return mascotAtlas[leagueIndex];
        else
            return Resources.Load<UIAtlas>("DefaultMascotAtlas");//default atlas as UIAtlas
    }

    internal UIAtlas GetMascotBannerUIAtlasForLeague(string leagueIndex)
    {
        if (mascotBannerAtlas.ContainsKey(leagueIndex))
            return mascotBannerAtlas[leagueIndex];
        else
            return Resources.Load<UIAtlas>("DefaultMascotBannerAtlas");
    }

    /// <summary>
    /// Typed dictionaries keyed by league index string, one per kind of per-league data.
    /// </summary>
    private class LeagueMascotCounts : Dictionary<string, int>
    {

    }

    private class LeagueMascotBannerAtlases : Dictionary<string, UIAtlas>
    {
    }

    private class LeagueMascotAtlases : Dictionary<string, UIAtlas>
    {
    }

    private class LeagueMascotNames : Dictionary<string, BetterList<string>>
    {

    }
}
