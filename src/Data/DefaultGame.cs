/*
 * Represents a game as an XML-serializable object built from a GameResponse, holding its packs,
 * rules, icon and image assets, sequence type, and update, start and end dates. The constructor
 * converts each pack and rule through their explicit casts, copies the scalars, then hands the
 * response to ConvertToData. Deletion works in two steps. Flags are set through ReadyForDeletion,
 * and RemoveItemsReadyForDeletion later drops flagged packs and has each remaining pack run its
 * own RemoveItemsReadyForDeletion.
 */
using System;
using Valtelor;
using Valtelor.Services.Responses.Games;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

namespace Valtelor
{
    [Serializable]
    public class DefaultGame : ResponseConverter<GameResponse>, IDeletable
    {
        [XmlElement("gameId", Type = typeof(int))]
        public int gameId;

        [XmlElement("icon", Type = typeof(AssetData))]
        public AssetData icon;

        [XmlElement("image", Type = typeof(AssetData))]
        public AssetData image;

        [XmlArray("packs"), XmlArrayItem(typeof(DefaultGamePack))]
        public List<DefaultGamePack> packs = new List<DefaultGamePack>();

        [XmlElement("authorOverride", Type = typeof(string))]
        public string authorOverride = string.Empty;

        [XmlElement("sequenceType", Type = typeof(string))]
        public string sequenceType = string.Empty;

        [XmlElement("updatedDate", Type = typeof(long))]
        public long updatedDate;

        [XmlElement("startDate", Type = typeof(long))]
        public long startDate;

        [XmlElement("endDate", Type = typeof(long))]
        public long endDate;

        [XmlArray("rules")]
        public List<RulesData> rules = new List<RulesData>();

        [XmlElement("readyForDeletion", Type = typeof(bool))]
        public bool readyForDeletion;

        public DefaultGame()
            : base() { }

        public DefaultGame(GameResponse game)
        {
            if (game != null)
            {
                // title, description and hasMoreResults are not declared in this class; they are
                // inherited members.
                this.title = game.title;
                this.description = game.description;
                this.gameId = (int)game.gameId;

                // Packs and rules are added only when both the list wrapper and its items are
                // present; otherwise the lists stay empty.
                if (game.packs != null && game.packs.items != null)
                {
                    foreach (PackResponse pack in game.packs.items)
                    {
                        this.packs.Add((DefaultGamePack)pack);
                    }
                }

                if (game.rules != null && game.rules.items != null)
                {
                    foreach (RuleResponse rule in game.rules.items)
                    {
                        rules.Add((RulesData)rule);
                    }
                }

                // hasMoreResults needs only the wrapper, so it is copied even when items is null.
                if (game.packs != null)
                {
                    this.hasMoreResults = game.packs.hasMoreResults;
                }
                this.authorOverride = game.authorOverride;
                this.icon = (AssetData)game.icon;
                this.image = (AssetData)game.image;
                this.sequenceType = game.sequenceType;
                this.updatedDate = game.updatedDate;
                this.startDate = game.startDate;
                this.endDate = game.endDate;
                // ConvertToData runs after all fields are set, on the same response.
                this.ConvertToData(game);
            }
        }

        [XmlIgnore]
        public SequenceType SequenceType
        {
            get
            {
                // Null or empty text yields default(SequenceType), the enum's zero value.
                // Otherwise Enum.Parse matches names ignoring case, and it throws
                // ArgumentException for text that names no member.
                if (string.IsNullOrEmpty(sequenceType))
                {
                    return default(SequenceType);
                }
                return (SequenceType)Enum.Parse(typeof(SequenceType), sequenceType, true);
            }
            set
            {
                sequenceType = value.ToString();
            }
        }

        public static explicit operator DefaultGame(GameResponse game)
        {
            DefaultGame result = new DefaultGame(game);
            return result;
        }

        /// <summary>
        /// Returns the first pack with a matching packId, or null when none matches.
        /// </summary>
        public DefaultGamePack getPackById(int packId)
        {
            DefaultGamePack foundPack = null;
            foreach (DefaultGamePack pack in packs)
            {
                if (pack.packId == packId)
                {
                    foundPack = pack;
                    break;
                }
            }
            return foundPack;
        }

        public void RemoveItemsReadyForDeletion()
        {
            // Flagged packs are removed first, logging each title, so the following loop only
            // recurses into packs that stay.
            packs.RemoveAll(delegate(DefaultGamePack obj)
            {
                if (obj.ReadyForDeletion)
                {
                    Debug.Log(String.Format("Pack: {0} has been deleted!", obj.title));
                    return true;
                }
                else
                {
                    return false;
                }
            });

            foreach (DefaultGamePack pack in packs)
            {
                pack.RemoveItemsReadyForDeletion();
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
                // Only setting true is logged; clearing the flag is silent.
                if (value == true)
                {
                    Debug.Log(String.Format("Game: {0} is scheduled for deletion", title));
                }
                this.readyForDeletion = value;
            }
        }
    }
}
