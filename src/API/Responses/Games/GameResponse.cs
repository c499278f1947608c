/*
 * Describes one game with its title, description, dates, assets, packs and rules. The constructor
 * sets gameId to 0, copies the game type from MenuManager's app settings and sets action to DATA,
 * so MenuManager must be ready before an instance is built. String getters go through
 * returnEmptyStringIfNull, and list getters return a new empty list when their wrapper is null.
 * Date getters pass the long fields through TStoDT into DateTime.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Valtelor.Services.Responses.Common;

namespace Valtelor.Services.Responses.Games {
    public class GameResponse : PackAndUpGameDataType {
        public string appKey;
        public string authorOverride;
        public string description;
        public long endDate;
        public long gameId;
        public string gameType;
        public AssetShortResponse icon;
        public AssetShortResponse image;


        public PackListResponse packs;
        public RuleListResponse rules;

        public string sequenceType;
        public long startDate;
        public long ticketsEarned;
        public string title;
        public long updatedDate;

        // use constructor to set default specifiers
        public GameResponse() {
            gameId = 0;
            gameType = MenuManager.Instance.AppSettings.GameType;
            action = ActionType.DATA.ToString();
        }

        // safe getters

        public string getAuthorOverride() { return returnEmptyStringIfNull( authorOverride ); }

        public string getDescription() { return returnEmptyStringIfNull( description ); }

        public DateTime getEndDate() { return TStoDT( endDate ); }

        public string getGameType() { return returnEmptyStringIfNull( gameType ); }

        /// <summary>
        /// When packs is null, a fresh empty list is returned and changes to it are not kept.
        /// Otherwise the wrapper's own items come back from getItems.
        /// </summary>
        public List<PackResponse> getPacks() { return packs == null ? new List<PackResponse>() : packs.getItems(); }

        public List<RuleResponse> getRules() { return rules == null ? new List<RuleResponse>() : rules.getItems(); }

        public DateTime getStartDate() { return TStoDT( startDate ); }

        public string getTitle() { return returnEmptyStringIfNull( title ); }


        public DateTime getUpdatedDate() { return TStoDT( updatedDate ); }
    }

}
