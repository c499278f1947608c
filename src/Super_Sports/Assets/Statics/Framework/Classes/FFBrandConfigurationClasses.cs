/*
 * Data classes that mirror the JSON configuration descriptor, plus the code that moves it into and
 * out of a ValtelorConfigurationContainer. FFConfigDescriptorResponse holds the descriptor's keys,
 * key groups and key types, and FFKeysResponse holds one list of index/value entries per known key
 * name. Going into the container, PopulateKeyIndices adds each entry as an option under its key
 * constant and SetGroups registers the two named groups. Going back out, the explicit cast reads
 * the container's current options, has the container split each option name into key and index,
 * and routes each one through ApplyKeyIndexContents into the matching list. The string constants
 * are shared by both directions, so a new key needs a constant, a list field, a switch case and a
 * PopulateKeyIndices block to survive a full round trip.
 */
using System.Collections.Generic;

using Valtelor.Services.Responses;
using UnityEngine;

/// <summary>
/// Root of a configuration descriptor, deserialized from JSON by the processors and also built from
/// a container by the explicit cast below.
/// </summary>
public class FFConfigDescriptorResponse : ConfigDescriptorResponse
{
    /// <summary>
    /// Starts as an empty instance so the explicit cast can append entries straight away without
    /// creating it first.
    /// </summary>
    public FFKeysResponse keys = new FFKeysResponse();
    /// <summary>
    /// Stays null unless the JSON supplies it, which is why the processors null-check it before
    /// use.
    /// </summary>
    public FFGroupsResponse key_groups;
    public FFKeyTypes key_types;


    /// <summary>
    /// Routes one parsed option to the list whose constant matches contents.key exactly, using a
    /// case-sensitive string switch. The list is passed by ref because every list field starts out
    /// null, so the helper may need to replace the field itself. For example, parsed contents with
    /// key "league_logo" and some index value are appended to keys.league_logo.
    /// </summary>
    protected override void ApplyKeyIndexContents(ParsedKeyIndexContents contents)
    {
        switch (contents.key)
        {
            case FFKeysResponse.ATLAS_MAIN_MENU:
                SafeAddToList(ref keys.atlas_main_menu, contents.indexValue);
                break;
                
            case FFKeysResponse.LEAGUE_ACTIVE:
                SafeAddToList(ref keys.league_active, contents.indexValue);
                break;

            case FFKeysResponse.LEAGUE_NAME:
                SafeAddToList(ref keys.league_name, contents.indexValue);
                break;

            case FFKeysResponse.LEAGUE_DESCRIPTION:
                SafeAddToList(ref keys.league_description, contents.indexValue);
                break;

            case FFKeysResponse.LEAGUE_LOGO:
                SafeAddToList(ref keys.league_logo, contents.indexValue);
                break;
            case FFKeysResponse.LEAGUE_MASCOT_COUNT:
                SafeAddToList(ref keys.league_mascot_count, contents.indexValue);
                break;

            case FFKeysResponse.ATLAS_MASCOT:
                SafeAddToList(ref keys.atlas_mascot, contents.indexValue);
                break;

            case FFKeysResponse.ATLAS_MASCOT_BANNER:
                SafeAddToList(ref keys.atlas_mascot_banner, contents.indexValue);
                break;

            case FFKeysResponse.SOUND_BG_MENU:
                SafeAddToList(ref keys.sound_bg_menu, contents.indexValue);
                break;

            case FFKeysResponse.SOUND_BG_GAME:
                SafeAddToList(ref keys.sound_bg_game, contents.indexValue);
                break;

            case FFKeysResponse.SOUND_BG_CHALLENGE:
                SafeAddToList(ref keys.sound_bg_challenge, contents.indexValue);
                break;

            case FFKeysResponse.SOUND_BG_TOURNAMENT:
                SafeAddToList(ref keys.sound_bg_tournament, contents.indexValue);
                break;

            case FFKeysResponse.SOUND_BUTTON_CLICK:
                SafeAddToList(ref keys.sound_button_click, contents.indexValue);
                break;

            case FFKeysResponse.SOUND_ANNOUNCER_GOAL:
                SafeAddToList(ref keys.sound_announcer_goal, contents.indexValue);
                break;

            // An unrecognised key is logged and dropped rather than thrown, so one unexpected
            // option cannot abort the whole conversion.
            default:
                Debug.LogWarning(string.Format("The key ({0}) was not defined for the class {1}", contents.key, this.GetType().Name));
                break;
        }
    }
    /// <summary>
    /// Builds a new descriptor from the container's current options. Only keys is filled in this
    /// way, so key_groups and key_types stay null on the result.
    /// </summary>
    public static explicit operator FFConfigDescriptorResponse(ValtelorConfigurationContainer scc)
    {
        ValtelorOptionsDictionary soc = scc.GetCurrentOptions();
        FFConfigDescriptorResponse cdr = new FFConfigDescriptorResponse();
        foreach (KeyValuePair<string, ConfigOption> kvp in soc)
        {
            // The container owns its option-naming scheme, so it also does the split back into key
            // and index.
            ParsedKeyIndexContents pkic = scc.SplitKeyIndexAndGetContents(kvp.Key);
            cdr.ApplyKeyIndexContents(pkic);
        }
        return cdr;
    }
}


/// <summary>
/// Field names match both the JSON property names and the key constants, and the constants are also
/// the option keys used in the container.
/// </summary>
public class FFKeysResponse : ValtelorSimpleResponse
{
    public const string ATLAS_MAIN_MENU = "atlas_main_menu";
    public const string ATLAS_MASCOT = "atlas_mascot";

    public const string LEAGUE_ACTIVE = "league_active";
    public const string LEAGUE_NAME = "league_name";
    public const string LEAGUE_DESCRIPTION = "league_description";
    public const string LEAGUE_LOGO = "league_logo";
    public const string LEAGUE_MASCOT_COUNT = "league_mascot_count";
    public const string ATLAS_MASCOT_BANNER = "atlas_mascot_banner";
    public const string SOUND_BG_MENU = "sound_bg_menu";
    public const string SOUND_BG_GAME = "sound_bg_game";
    public const string SOUND_BG_CHALLENGE = "sound_bg_challenge";
    public const string SOUND_BG_TOURNAMENT = "sound_bg_tournament";
    public const string SOUND_BUTTON_CLICK = "sound_button_click";
    public const string SOUND_ANNOUNCER_GOAL = "sound_announcer_goal";

    /// <summary>
    /// Each list holds every indexed value for one key and is null when the JSON omits that key.
    /// </summary>
    public List<IndexValueResponse> atlas_main_menu;
    public List<IndexValueResponse> league_active;
    public List<IndexValueResponse> league_name;
    public List<IndexValueResponse> league_description;
    public List<IndexValueResponse> league_logo;
    public List<IndexValueResponse> league_mascot_count;
    public List<IndexValueResponse> atlas_mascot;
    public List<IndexValueResponse> atlas_mascot_banner;
    public List<IndexValueResponse>  sound_bg_menu;
    public List<IndexValueResponse>  sound_bg_game;
    public List<IndexValueResponse>  sound_bg_challenge;
    public List<IndexValueResponse>  sound_bg_tournament;
    public List<IndexValueResponse>  sound_button_click;
    public List<IndexValueResponse>  sound_announcer_goal;


    /// <summary>
    /// Adds one container option per entry, in the form (key constant, entry index, entry value). A
    /// null list is treated as empty, so keys that are missing from the JSON are skipped. For
    /// example, two entries in league_name produce two AddOption calls under LEAGUE_NAME, one for
    /// each index. Each call adds into the caller's container, so descriptors applied one after
    /// another accumulate there.
    /// </summary>
    public void PopulateKeyIndices(ValtelorConfigurationContainer scc)
    {
        List<IndexValueResponse> allResponses = null;

        allResponses = returnEmptyListIfNull<IndexValueResponse>(atlas_main_menu);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.ATLAS_MAIN_MENU, ivr.index, ivr.value);
        }

        allResponses = returnEmptyListIfNull<IndexValueResponse>(league_active);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.LEAGUE_ACTIVE, ivr.index, ivr.value);
        }

        allResponses = returnEmptyListIfNull<IndexValueResponse>(league_name);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.LEAGUE_NAME, ivr.index, ivr.value);
        }

        allResponses = returnEmptyListIfNull<IndexValueResponse>(league_description);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.LEAGUE_DESCRIPTION, ivr.index, ivr.value);
        }

        allResponses = returnEmptyListIfNull<IndexValueResponse>(league_logo);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.LEAGUE_LOGO, ivr.index, ivr.value);
        }
        
        allResponses = returnEmptyListIfNull<IndexValueResponse>(league_mascot_count);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.LEAGUE_MASCOT_COUNT, ivr.index, ivr.value);
        }

        allResponses = returnEmptyListIfNull<IndexValueResponse>(atlas_mascot);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.ATLAS_MASCOT, ivr.index, ivr.value);
        }

        allResponses = returnEmptyListIfNull<IndexValueResponse>(atlas_mascot_banner);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.ATLAS_MASCOT_BANNER, ivr.index, ivr.value);
        }

        allResponses = returnEmptyListIfNull<IndexValueResponse>(sound_bg_menu);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.SOUND_BG_MENU, ivr.index, ivr.value);
        }

        allResponses = returnEmptyListIfNull<IndexValueResponse>(sound_bg_game);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.SOUND_BG_GAME, ivr.index, ivr.value);
        }

        allResponses = returnEmptyListIfNull<IndexValueResponse>(sound_bg_challenge);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.SOUND_BG_CHALLENGE, ivr.index, ivr.value);
        }

        allResponses = returnEmptyListIfNull<IndexValueResponse>(sound_bg_tournament);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.SOUND_BG_TOURNAMENT, ivr.index, ivr.value);
        }

        allResponses = returnEmptyListIfNull<IndexValueResponse>(sound_button_click);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.SOUND_BUTTON_CLICK, ivr.index, ivr.value);
        }

        allResponses = returnEmptyListIfNull<IndexValueResponse>(sound_announcer_goal);
        foreach (IndexValueResponse ivr in allResponses)
        {
            scc.AddOption(FFKeysResponse.SOUND_ANNOUNCER_GOAL, ivr.index, ivr.value);
        }
    }
}

/// <summary>
/// Holds the two named groups a descriptor may define, read from the JSON properties
/// LeagueInfoGroup and AnnouncerSoundGroup.
/// </summary>
public class FFGroupsResponse : ValtelorSimpleResponse
{
    public const string LEAGUE_INFO_GROUP = "LeagueInfoGroup";
    public const string ANNOUNCER_SOUND_GROUP = "AnnouncerSoundGroup";

    public string[] LeagueInfoGroup;
    public string[] AnnouncerSoundGroup;

    /// <summary>
    /// Passes each array to AddGroup exactly as it came from the JSON, including a null array when
    /// the descriptor left that group out.
    /// </summary>
    public void SetGroups(ValtelorConfigurationContainer scc)
    {
        scc.AddGroup(LEAGUE_INFO_GROUP, LeagueInfoGroup);
        scc.AddGroup(ANNOUNCER_SOUND_GROUP, AnnouncerSoundGroup);
    }
}


/// <summary>
/// Has one string per key, using the same names as FFKeysResponse, and is read from the
/// descriptor's key_types section.
/// </summary>
public class FFKeyTypes
{
    public string atlas_main_menu;
    public string atlas_mascot;

    public string league_active;
    public string league_name;
    public string league_description;
    public string league_logo;
    public string league_mascot_count;
    public string atlas_mascot_banner;
    public string sound_bg_menu;
    public string sound_bg_game;
    public string sound_bg_challenge;
    public string sound_bg_tournament;
    public string sound_button_click;
    public string sound_announcer_goal;


    public void SetContentTypes(ValtelorConfigurationContainer scc)
    {
    }
}
