/*
 * One postable score entry with points, time taken and ticket counts.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Valtelor.Services.Responses.Games {
    public class ScoreResponse : PostableType {
        public string gameType;
        public int points;

        /// <summary>
        /// DefaultValue tells serializers that honor it, such as XmlSerializer, to skip writing a
        /// member equal to that value. It does not initialize the field, so status and
        /// accountDisplay still start as null.
        /// </summary>
        [System.ComponentModel.DefaultValue( typeof( long ), "0" )]
        public long scoreId;

        [System.ComponentModel.DefaultValue( typeof( string ), "" )]
        public string status;

        [System.ComponentModel.DefaultValue( typeof( long ), "0" )]
        public long ticketsEarned;

        public int timeTaken;
        public long accountId;

        [System.ComponentModel.DefaultValue( typeof( string ), "" )]
        public string accountDisplay;


        ///<summary>
        ///   safe getters
        /// </summary>
        public string getGameType() { return returnEmptyStringIfNull( gameType ); }
    }

}
