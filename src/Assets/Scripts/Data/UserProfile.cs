/*
 * Keeps each account's local data and finds missions, packs, levels and level objects in it by id.
 * Pack ids -1 and -2 always resolve to the profile's own saved and community packs.
 * ProfileContainer caches profiles in memory by account id string and falls back to JSON files
 * under the app's persistent data path. Account "0" is the guest: it is built in memory and is
 * never read from or written to disk. Updates merge in missions, packs and profile info the new
 * copy lacks, then post a profile-updated message. Offline analytic records are plain data
 * holders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Common;

namespace Valtelor
{
    /// <summary>An account's local copy: profile info, tickets (appInfo), missions and packs.</summary>
    public class UserProfile
    {
        public long accountId;
        public ProfileInfoResponse profileInfo;
        public ConnectionInfoResponse friendInfo;
        public AppInfoData appInfo = new AppInfoData();
        public List<DefaultMission> missions = new List<DefaultMission>();
        public List<DefaultGamePack> packs = new List<DefaultGamePack>();
        public DefaultGamePack savedPack;
        public DefaultGamePack communityPack;
        public List<DefaultGameLevelObject> myLevelObjects = new List<DefaultGameLevelObject>();

        public UserProfile()
        {
            // The ids -1 and -2 are reserved for these two packs; getGamePackById maps them back
            // to these fields.
            savedPack = new DefaultGamePack();
            savedPack.packId = -1;
            communityPack = new DefaultGamePack();
            communityPack.packId = -2;
        }

        public UserProfile(int accountId, ProfileResponse response)
            : this(accountId, response.profileInfo, response.appInfo, response.friendInfo)
        {
        }

        public UserProfile(long accountId, ProfileInfoResponse profileInfo, AppInfoResponse appInfo)
            : this(accountId, profileInfo, appInfo, null)
        {
        }

        public UserProfile(long accountId, ProfileInfoResponse profileInfo, AppInfoResponse appInfo, ConnectionInfoResponse friendInfo)
            : this()
        {
            this.accountId = accountId;
            this.profileInfo = profileInfo;
            this.friendInfo = friendInfo;
            // A null appInfo keeps the empty AppInfoData from the field initializer.
            if (appInfo != null)
                this.appInfo = new AppInfoData(appInfo);
        }

        public DefaultMission getMissionByID(int missionId)
        {
            // Returns the first mission with that id, or null when there is none.
            return missions.Find(m => m.missionId == missionId);
        }

        public DefaultGamePack getGamePackById(int packId)
        {
            // The reserved ids bypass the packs list, so a pack in that list with id -1 or -2 is
            // never returned.
            if (packId == -1) return savedPack;
            if (packId == -2) return communityPack;
            return packs.Find(p => p.packId == packId);
        }

        public DefaultGameLevel getGameLevelById(int packId, int levelId)
        {
            DefaultGamePack pack = getGamePackById(packId);
            // A missing pack yields a null level instead of throwing.
            return pack == null ? null : pack.getGameLevelById(levelId);
        }

        public DefaultGameLevelObject getGameLevelObjectById(int levelObjectId)
        {
            return myLevelObjects.Find(o => o.gameObjectId == levelObjectId);
        }

        /// <summary>Makes the mission (and its first level) the active one, goes to its challenge game and continues with onDone.</summary>
        public void ResumeMission(int missionId, Action onDone)
        {
            // MissionId is set even when the mission is unknown. The game, pack and level ids
            // change only when the first game, its first pack and that pack's first level all
            // exist; otherwise they keep their previous values.
            MenuManager.Instance.MissionId = missionId;
            DefaultMission mission = getMissionByID(missionId);
            if (mission != null && mission.games.Count > 0 && mission.games[0].packs.Count > 0 && mission.games[0].packs[0].Levels.Count > 0)
            {
                MenuManager.Instance.GameId = mission.games[0].gameId;
                MenuManager.Instance.PackId = mission.games[0].packs[0].packId;
                MenuManager.Instance.LevelId = mission.games[0].packs[0].Levels[0].gameLevelId;
            }
            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Mission_Resumed, (long)missionId);
            // The flag reset and the switch to challenge gameplay must happen before navigating,
            // since the loading screen starts the game. onDone runs right after navigation is
            // requested, not when the game ends.
            SingletonScript<ValtelorChallengeSingleton>.Instance.SetChallengeValues();
            SingletonScript<ValtelorChallengeSingleton>.Instance.GoToChallenge();
            if (onDone != null)
                onDone();
        }
    }
}

/// <summary>The account profiles known on this device; the current one is the logged-in account (or the guest).</summary>
public class ProfileContainer : ScriptableObject
{
    /// <summary>
    /// Keys are account ids as strings; "0" holds the guest.
    /// </summary>
    private Dictionary<string, UserProfile> profiles = new Dictionary<string, UserProfile>();

    [NonSerialized]
    public List<MessageData> messageList = new List<MessageData>();

    private UserProfile current;

    /// <summary>
    /// The getter never returns null: without a current profile it adopts the guest and keeps it.
    /// </summary>
    public UserProfile currentProfile
    {
        get
        {
            if (current == null)
            {
                UserProfile guest;
                LoadGuestProfile(out guest);
                current = guest;
            }
            return current;
        }
        set { current = value; }
    }

    public UserProfile getProfile(string accountId)
    {
        UserProfile profile;
        // Memory is checked first; a profile loaded from disk is cached for later calls.
        if (profiles.TryGetValue(accountId, out profile))
            return profile;
        if (LoadProfileFromDisk(accountId, out profile))
            return profile;
        return null;
    }

    public void UpdateProfile(UserProfile profile)
    {
        UpdateProfile(profile, false);
    }

    /// <summary>Stores the profile (replacing the one with its id); save writes it to disc too.</summary>
    public void UpdateProfile(UserProfile profile, bool save)
    {
        if (profile == null)
            return;
        string key = profile.accountId.ToString();
        UserProfile old;
        // When a different object replaces a stored profile, empty missions or packs and a null
        // profileInfo are taken from the old one. For example, a new copy with no missions
        // inherits the old three.
        if (profiles.TryGetValue(key, out old) && old != profile)
        {
            if (profile.missions.Count == 0) profile.missions = old.missions;
            if (profile.packs.Count == 0) profile.packs = old.packs;
            if (profile.profileInfo == null) profile.profileInfo = old.profileInfo;
        }
        profiles[key] = profile;
        // The current profile is swapped only when the update is for the same account.
        if (current != null && current.accountId == profile.accountId)
            current = profile;
        if (save)
            SaveProfileToDisk(profile);
        // The message is posted on every update, whether or not it was saved.
        MessengerService.Instance.PostMessage("Valtelor Profile Updated");
    }

    public bool LoadProfileFromDisk(int accountId, out UserProfile profile)
    {
        return LoadProfileFromDisk(accountId.ToString(), out profile);
    }

    public bool LoadProfileFromDisk(string accountId, out UserProfile profile)
    {
        profile = null;
        string file = ProfileFile(accountId);
        // The guest is never loaded from disk, and a missing file returns false.
        if (accountId == "0" || !File.Exists(file))
            return false;
        // If deserialization gives null, nothing is cached and false is returned.
        profile = JsonConvert.DeserializeObject<UserProfile>(File.ReadAllText(file));
        if (profile != null)
            profiles[accountId] = profile;
        return profile != null;
    }

    /// <summary>The profile used while nobody is logged in (account 0, a GUEST account).</summary>
    public bool LoadGuestProfile(out UserProfile profile)
    {
        // Reuses the cached guest when present; otherwise it creates one typed GUEST. Either way
        // the result is true.
        if (!profiles.TryGetValue("0", out profile))
        {
            profile = new UserProfile();
            profile.profileInfo = new ProfileInfoResponse { accountType = AccountType.GUEST.ToString() };
            profiles["0"] = profile;
        }
        return true;
    }

    private void SaveProfileToDisk(UserProfile profile)
    {
        // The guest is never written.
        if (profile.accountId == 0)
            return;
        // ProfileFile("0") is used here only for its directory, the Profiles folder, which must
        // exist before writing.
        Directory.CreateDirectory(Path.GetDirectoryName(ProfileFile("0")));
        // Ignoring reference loops lets objects that point back to themselves serialize instead of
        // failing.
        File.WriteAllText(ProfileFile(profile.accountId.ToString()), JsonConvert.SerializeObject(profile, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));
    }

    private static string ProfileFile(string accountId)
    {
        // For example, account 1234 maps to Profiles/1234.json under the persistent data path.
        return Path.Combine(Path.Combine(Application.persistentDataPath, "Profiles"), accountId + ".json");
    }
}

/// <summary>The four quarters of the request signing secret (APIHandler's inspector fields).</summary>
public class ValtelorYek1 : ScriptableObject { public string Valtelor1; }
public class ValtelorYek2 : ScriptableObject { public string Valtelor2; }
public class ValtelorYek3 : ScriptableObject { public string Valtelor3; }
public class ValtelorYek4 : ScriptableObject { public string Valtelor4; }

namespace Valtelor
{
    /// <summary>An analytic event saved while offline, uploaded by AnalyticBatchRequest.</summary>
    public class OfflineAnalyticData
    {
        public string tag;
        public long clientTime;
        public long customId;
        public string errorMessage;
        public string appVersion;
        public string device;
        public string deviceOS;
        public double latitude;
        public double longitude;
    }

    public class OfflineAnalyticDataList
    {
        public OfflineAnalyticData[] items;
        public int count;
    }
}
