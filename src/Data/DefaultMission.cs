/*
 * Local, XML-serializable copies of server missions and packs, built from their response objects
 * through constructors or explicit casts. ResponseConverter fills the shared fields (title,
 * description, completed, scores) by reflection on the response's public fields, so it works with
 * any response type that exposes fields of those names. Missions hold games and packs hold levels.
 * Deletion takes two steps: ReadyForDeletion marks an item, then the parent's
 * RemoveItemsReadyForDeletion drops marked children and recurses into the ones that remain. A pack
 * can also be turned back into a PackResponse.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

namespace Valtelor
{
    /// <summary>Common part of the local copies of missions, games and packs (title, scores, completion).</summary>
    [Serializable]
    public abstract class ResponseConverter<T>
    {
        /// <summary>
        /// The XmlElement and XmlArray names set the element names in the saved XML, so renaming
        /// them stops existing saves from loading into these fields.
        /// </summary>
        [XmlElement("title", Type = typeof(string))]
        public string title = string.Empty;

        [XmlElement("description", Type = typeof(string))]
        public string description = string.Empty;

        [XmlElement("hasMoreResults", Type = typeof(bool))]
        public bool hasMoreResults;

        [XmlElement("completed", Type = typeof(bool))]
        public bool completed;

        [XmlArray("scores"), XmlArrayItem(typeof(ScoreData))]
        public List<ScoreData> scores = new List<ScoreData>();

        /// <summary>Copies the common fields (title, description, completed, scores) that the response holds.</summary>
        public void ConvertToData(T response)
        {
            // A null response leaves every field as it is.
            if (response == null)
                return;

            // A missing field, or one that is not a string, gives null here, and the current value
            // is kept.
            string text = FieldValue(response, "title") as string;
            if (text != null)
                title = text;

            text = FieldValue(response, "description") as string;
            if (text != null)
                description = text;

            // Only a boolean field overwrites completed; anything else leaves the current value.
            object done = FieldValue(response, "completed");
            if (done is bool)
                completed = (bool)done;

            ScoreListResponse scoreList = FieldValue(response, "scores") as ScoreListResponse;
            // Scores are replaced only when the response holds a score list with items. Otherwise
            // the scores already held are kept.
            if (scoreList != null && scoreList.items != null)
            {
                scores.Clear();
                foreach (ScoreResponse score in scoreList.items)
                {
                    scores.Add((ScoreData)score);
                }
            }
        }

        private static object FieldValue(T response, string name)
        {
            // The lookup uses the response's runtime type and matches public instance fields only,
            // so properties and non-public fields are never found.
            FieldInfo field = response.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            return field == null ? null : field.GetValue(response);
        }
    }

    /// <summary>Local copy of a mission (challenge): its games, packs and levels.</summary>
    [Serializable]
    public class DefaultMission : ResponseConverter<MissionResponse>, IDeletable
    {
        [XmlElement("missionId", Type = typeof(int))]
        public int missionId;

        [XmlElement("inviteStatus", Type = typeof(string))]
        public string inviteStatus = string.Empty;

        [XmlElement("owner", Type = typeof(AccountShortResponse))]
        public AccountShortResponse owner;

        [XmlElement("icon", Type = typeof(AssetData))]
        public AssetData icon;

        [XmlElement("image", Type = typeof(AssetData))]
        public AssetData image;

        [XmlArray("games"), XmlArrayItem(typeof(DefaultGame))]
        public List<DefaultGame> games = new List<DefaultGame>();

        [XmlElement("updatedDate", Type = typeof(long))]
        public long updatedDate;

        [XmlElement("startDate", Type = typeof(long))]
        public long startDate;

        [XmlElement("endDate", Type = typeof(long))]
        public long endDate;

        [XmlElement("readyForDeletion", Type = typeof(bool))]
        public bool readyForDeletion;

        /// <summary>
        /// The parameterless constructor lets XmlSerializer create instances when loading.
        /// </summary>
        public DefaultMission()
            : base() { }

        public DefaultMission(MissionResponse mission)
        {
            this.missionId = (int)mission.missionId;
            this.title = mission.getTitle();
            this.description = mission.getDescription();
            this.inviteStatus = mission.inviteStatus;
            // The owner is copied only when the mission carries an invite; otherwise it stays
            // null.
            if (mission.missionInvite != null)
            {
                this.owner = mission.missionInvite.owner;
            }

            // Games are added only when both the list and its items exist; otherwise
            // hasMoreResults stays false.
            if (mission.games != null && mission.games.items != null)
            {
                foreach (GameResponse game in mission.games.items)
                {
                    this.games.Add((DefaultGame)game);
                }
                this.hasMoreResults = mission.games.hasMoreResults;
            }

            this.icon = (AssetData)mission.icon;
            this.image = (AssetData)mission.image;
            this.updatedDate = mission.updatedDate;
            this.startDate = mission.startDate;
            this.endDate = mission.endDate;
            // ConvertToData runs last, so a public title or description field on the response
            // overrides the getter values set above whenever it is not null.
            this.ConvertToData(mission);
        }

        [XmlIgnore]
        public MissionInviteStatus InviteStatus
        {
            get
            {
                // An empty or unset status reads as AVAILABLE.
                if (string.IsNullOrEmpty(inviteStatus))
                {
                    return MissionInviteStatus.AVAILABLE;
                }
                // Parsing ignores case, so "available" maps to AVAILABLE. Text that names no
                // member throws ArgumentException.
                return (MissionInviteStatus)Enum.Parse(typeof(MissionInviteStatus), inviteStatus, true);
            }
            set
            {
                // The setter stores the member name, for example "AVAILABLE", which the getter
                // parses back.
                inviteStatus = value.ToString();
            }
        }

        public static explicit operator DefaultMission(MissionResponse mission)
        {
            if (mission == null)
            {
                // A null response casts to null, so callers can cast without checking first.
                return null;
            }
            return new DefaultMission(mission);
        }

        public DefaultGame getGameById(int gameId)
        {
            // Returns the first game with that id, or null.
            return games.Find(game => game.gameId == gameId);
        }

        public void RemoveItemsReadyForDeletion()
        {
            // Only direct children that are marked are removed, and each removal is logged.
            games.RemoveAll(delegate(DefaultGame obj)
            {
                if (obj.ReadyForDeletion)
                {
                    Debug.Log(String.Format("Game: {0} has been deleted!", obj.title));
                    return true;
                }
                return false;
            });

            // Then each remaining game sweeps its own children. Children of a removed game are
            // dropped along with it and are not visited.
            foreach (DefaultGame game in games)
            {
                game.RemoveItemsReadyForDeletion();
            }
        }

        [XmlIgnore]
        public bool ReadyForDeletion
        {
            get
            {
                return this.readyForDeletion;
            }
            set
            {
                // Only marking is logged; clearing the mark is silent.
                if (value == true)
                {
                    Debug.Log(String.Format("Mission: {0} is scheduled for deletion", title));
                }
                this.readyForDeletion = value;
            }
        }
    }

    /// <summary>Local copy of a pack of game levels (saved pack -1, community pack -2, or a server pack).</summary>
    [Serializable]
    public class DefaultGamePack : ResponseConverter<PackResponse>, IDeletable
    {
        /// <summary>
        /// Negative ids mark local packs: -1 for the saved pack and -2 for the community pack.
        /// </summary>
        [XmlElement("packId", Type = typeof(int))]
        public int packId;

        [XmlElement("packType", Type = typeof(string))]
        public string packType = string.Empty;

        [XmlArray("levels"), XmlArrayItem(typeof(DefaultGameLevel))]
        public List<DefaultGameLevel> Levels = new List<DefaultGameLevel>();

        [XmlElement("downloaded", Type = typeof(bool))]
        public bool downloaded;

        [XmlElement("icon", Type = typeof(AssetData))]
        public AssetData icon;

        [XmlElement("background", Type = typeof(AssetData))]
        public AssetData background;

        /// <summary>
        /// The icon's full URL is kept as a plain string apart from the icon asset data; it is null
        /// when the pack has no icon.
        /// </summary>
        [XmlElement("iconLocation", Type = typeof(string))]
        public string iconLocation;

        [XmlElement("backgroundLocation", Type = typeof(string))]
        public string backgroundLocation;

        [XmlElement("authorOverride", Type = typeof(string))]
        public string authorOverride = string.Empty;

        [XmlElement("sequenceType", Type = typeof(string))]
        public string sequenceType = string.Empty;

        [XmlArray("tickets"), XmlArrayItem(typeof(TicketData))]
        public List<TicketData> tickets = new List<TicketData>();

        [XmlElement("updatedDate", Type = typeof(long))]
        public long updatedDate;

        [XmlElement("startDate", Type = typeof(long))]
        public long startDate;

        [XmlElement("endDate", Type = typeof(long))]
        public long endDate;

        [XmlElement("readyForDeletion", Type = typeof(bool))]
        public bool readyForDeletion;

        public DefaultGamePack()
            : base() { }

        public DefaultGamePack(PackResponse pack)
        {
            this.packId = (int)pack.packId;
            this.title = pack.getName();
            this.description = pack.getDescription();
            this.packType = pack.packType;

            if (pack.levels != null && pack.levels.items != null)
            {
                foreach (GameLevelResponse level in pack.levels.items)
                {
                    this.Levels.Add((DefaultGameLevel)level);
                }
                // hasMoreResults is set only when the pack came with a level list.
                this.hasMoreResults = pack.levels.hasMoreResults;
            }

            // Each server ticket is cast to local TicketData.
            foreach (TicketResponse ticket in pack.getTickets())
            {
                this.tickets.Add((TicketData)ticket);
            }

            this.downloaded = pack.downloaded;
            this.icon = (AssetData)pack.icon;
            this.background = (AssetData)pack.background;
            // Null when the asset is missing, since there is no URL to read.
            this.iconLocation = pack.icon == null ? null : pack.icon.fullURL;
            this.backgroundLocation = pack.background == null ? null : pack.background.fullURL;
            this.authorOverride = pack.authorOverride;
            this.sequenceType = pack.sequenceType;
            this.updatedDate = pack.updatedDate;
            this.startDate = pack.startDate;
            this.endDate = pack.endDate;
            // Runs last, as in the mission constructor, so reflected title, description, completed
            // and scores win over the values set above.
            this.ConvertToData(pack);
        }

        public static explicit operator DefaultGamePack(PackResponse pack)
        {
            if (pack == null)
            {
                return null;
            }
            return new DefaultGamePack(pack);
        }

        /// <summary>
        /// Builds a new PackResponse from the local copy. Icon, background, their URLs, dates,
        /// authorOverride and sequenceType are not carried over.
        /// </summary>
        public static explicit operator PackResponse(DefaultGamePack pack)
        {
            PackResponse result = new PackResponse();
            result.packId = pack.packId;
            result.name = pack.title;
            result.description = pack.description;
            result.packType = pack.packType;
            result.completed = pack.completed;
            result.downloaded = pack.downloaded;

            List<GameLevelResponse> levelList = new List<GameLevelResponse>();
            foreach (DefaultGameLevel level in pack.Levels)
            {
                levelList.Add((GameLevelResponse)level);
            }
            result.levels = new GameLevelListResponse();
            result.levels.items = levelList;
            // Each count is the size of the list just built; for example, three levels give count
            // 3. hasMoreResults passes through unchanged.
            result.levels.count = levelList.Count;
            result.levels.hasMoreResults = pack.hasMoreResults;

            List<ScoreResponse> scoreList = new List<ScoreResponse>();
            foreach (ScoreData scoreData in pack.scores)
            {
                scoreList.Add((ScoreResponse)scoreData);
            }
            // The scores and tickets below are wrapped in list responses the same way as the
            // levels.
            result.scores = new ScoreListResponse();
            result.scores.items = scoreList;
            result.scores.count = scoreList.Count;

            List<TicketResponse> ticketList = new List<TicketResponse>();
            foreach (TicketData ticketData in pack.tickets)
            {
                ticketList.Add((TicketResponse)ticketData);
            }
            result.tickets = new TicketListResponse();
            result.tickets.items = ticketList;
            result.tickets.count = ticketList.Count;
            return result;
        }

        public DefaultGameLevel getGameLevelById(int gameLevelId)
        {
            // Matches on GameLevelId and returns the first match, or null.
            return Levels.Find(level => level.GameLevelId == gameLevelId);
        }

        public void RemoveItemsReadyForDeletion()
        {
            // Same sweep as for a mission: drop marked levels, then let each remaining level sweep
            // its own children.
            Levels.RemoveAll(delegate(DefaultGameLevel obj)
            {
                if (obj.ReadyForDeletion)
                {
                    Debug.Log(String.Format("Level: {0} has been deleted!", obj.LevelName));
                    return true;
                }
                return false;
            });

            foreach (DefaultGameLevel level in Levels)
            {
                level.RemoveItemsReadyForDeletion();
            }
        }

        [XmlIgnore]
        public bool ReadyForDeletion
        {
            get
            {
                return this.readyForDeletion;
            }
            set
            {
                // As with missions, only marking a pack is logged.
                if (value == true)
                {
                    Debug.Log(String.Format("Pack: {0} is scheduled for deletion", title));
                }
                this.readyForDeletion = value;
            }
        }
    }
}
