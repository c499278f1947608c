/*
 * Summarizes a mission: its title, description, dates, assets, ticket and invite counts, balance
 * and play thresholds. The get methods pass the string fields through returnEmptyStringIfNull and
 * convert the long date fields to DateTime through TStoDT. The numeric fields are read directly.
 */
using System;

using Valtelor.Services.Responses.Common;


namespace Valtelor.Services.Responses.Games {

    public class MissionShortResponse : PackAndUpGameDataType {
        public string authorOverride;
        public string description;
        public long endDate;
        public AssetShortResponse icon;
        public AssetShortResponse image;
        public long missionId;
        public string sequenceType;
        public long startDate;
        public long ticketsEarned;
        public string title;
        public long updatedDate;

        public string missionType;
        public bool active;
        public double balance;
        public long availableLimit;

        //"inviteCount": 1
        public long inviteCount;

        //"childCount" : 0
        public long childCount;

        //"minimumToPlay" : 0
        public int minimumToPlay;
        /// <summary>
        /// acceptedCount and costToPlay have no getters. Like the other numeric fields, they stay 0
        /// when no value is supplied.
        /// </summary>
        public long acceptedCount;
        public int costToPlay;

        public string getAuthorOverride() { return returnEmptyStringIfNull( authorOverride ); }

        public string getDescription() { return returnEmptyStringIfNull( description ); }


        public DateTime getEndDate() { return TStoDT( endDate ); }


        public DateTime getStartDate() { return TStoDT( startDate ); }


        public string getTitle() { return returnEmptyStringIfNull( title ); }


        public DateTime getUpdatedDate() { return TStoDT( updatedDate ); }
    }

}
