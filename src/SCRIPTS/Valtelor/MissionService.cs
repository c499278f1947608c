using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Valtelor
{
    /// <summary>Mission helpers: whether the player has missions to play, and reading a level's JSON mission data.</summary>
    public class MissionService
    {
        private static MissionService instance;

        public static MissionService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MissionService();
                }
                return instance;
            }
        }

        /// <summary>True when the current profile holds a server mission (not the default mission 0) that is not completed or scheduled for deletion.</summary>
        public bool MissionsAvailable
        {
            get
            {
                if (MenuManager.Instance == null || MenuManager.Instance.profiles == null || MenuManager.Instance.profiles.currentProfile == null)
                {
                    return false;
                }
                foreach (DefaultMission mission in MenuManager.Instance.profiles.currentProfile.missions)
                {
                    if (mission.missionId != 0 && !mission.completed && !mission.ReadyForDeletion)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>Reads an object of type T from JSON (a level's mission data); default(T) when it cannot be read.</summary>
        public static T GenerateObjectFromJson<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("MissionService: could not read {0} from JSON: {1}", typeof(T).Name, e.Message));
                return default(T);
            }
        }
    }
}
