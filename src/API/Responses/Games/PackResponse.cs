/*
 * Describes one pack of levels with its cost, order, dates, assets, tickets, scores and progress
 * flags. The constructor sets packId to 0, takes the game type from MenuManager's app settings and
 * sets action to DATA, so MenuManager must be available whenever a pack is created. Date getters
 * pass the long fields through TStoDT into DateTime.
 */
using System;
using System.Collections.Generic;

using P31.Utilities;
using Valtelor.Services.Responses.Common;
using P31.Core;

namespace Valtelor.Services.Responses.Games {

    public class PackResponse : PackAndUpGameDataType {
        public string authorOverride;
        public AssetShortResponse background;
        public long costToRedeem;
        public string description;
        public long endDate;
        public string gameType;
        public AssetShortResponse icon;
        public GameLevelListResponse levels;
        public string name;
        public long packId;
        public string packType;
        public string sequenceType;
        public long startDate;
        public TicketListResponse tickets;
        public ScoreListResponse scores;
        public long ticketsEarned;
        public long updatedDate;



        // primitives
        public bool active;
        public bool completed;
        public bool downloaded;
        public long packOrder;


        /// Default Constructor
        /// <remarks>
        /// use this constructor to set default specifiers
        /// </remarks>
        public PackResponse() {
            packId = 0;
            gameType = MenuManager.Instance.AppSettings.GameType;
            // ToString on the enum gives its member name, so action holds the text DATA.
            action = ActionType.DATA.ToString();
        }

        /// safe getters

        public string getAuthorOverride() { return returnEmptyStringIfNull( authorOverride ); }

        public string getDescription() { return returnEmptyStringIfNull( description ); }

        public DateTime getEndDate() { return TStoDT( endDate ); }

        public string getGameType() { return returnEmptyStringIfNull( gameType ); }

        public string getName() { return returnEmptyStringIfNull( name ); }


        public DateTime getStartDate() { return TStoDT( startDate ); }

        /// <summary>
        /// Both list getters return a new empty list when their wrapper is null, so items added to
        /// that list are not kept on the pack.
        /// </summary>
        public List<TicketResponse> getTickets() { return tickets == null ? new List<TicketResponse>() : tickets.getItems(); }
        public List<ScoreResponse> getScores() { return scores == null ? new List<ScoreResponse>() : scores.getItems(); }


        public DateTime getUpdatedDate() { return TStoDT( updatedDate ); }
    }


}
