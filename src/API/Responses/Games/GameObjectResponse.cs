/*
 * Describes one game object with its name/value items, scores and tickets. The constructor sets
 * the game type from the app settings and sets action to DATA. Assigning items queues them with
 * UpdaterService under the current gameObjectId and clears the field, while SetItems stores a list
 * locally.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Valtelor.Services.Responses.Common;

namespace Valtelor.Services.Responses.Games {
    public class GameObjectResponse : GameDataType {
        public long gameObjectId;
        public string gameType;

        private List<NameStringValueResponse> _items;
        public ScoreListResponse scores;
        public TicketListResponse tickets;
        public long ticketsEarned;

        public bool allocateTickets;


        // use constructor to set default specifiers
        public GameObjectResponse() {
            gameObjectId = 0;
            gameType = MenuManager.Instance.AppSettings.GameType;
            action = ActionType.DATA.ToString();
        }

        public List<NameStringValueResponse> items {
            get {
                return _items;
            }
            set {
                // This uses gameObjectId at the moment of assignment, so the id must be set first
                // or 0 is queued.
                UpdaterService.Instance.QueueGameObjectData( gameObjectId, value );
                _items = null;
            }
        }


        // Safe Getters

        public string getGameType() { return returnEmptyStringIfNull( gameType ); }

        public List<NameStringValueResponse> getItems() { return returnEmptyListIfNull( items ); }

        /// <summary>
        /// A null scores gives a new empty list on each call, so adding to that list changes
        /// nothing on this object.
        /// </summary>
        public List<ScoreResponse> getScores() { return scores == null ? new List<ScoreResponse>() : scores.getItems(); }

        public List<TicketResponse> getTickets() { return tickets == null ? new List<TicketResponse>() : tickets.getItems(); }

        public void SetItems( List<NameStringValueResponse> list ) {
            _items = list;
        }
    }

}
