/*
 * Describes one game level with its metadata, counts, dates, assets and nested scores, tickets and
 * objects. The constructor stamps the game type and app version from MenuManager's app settings
 * and marks the action as DATA, so MenuManager must be ready before any instance is built,
 * including by a deserializer. The gameData property does not keep what it is given: its setter
 * queues the text with UpdaterService under the current gameLevelId and clears the field.
 * SetGameData is the only way to store the text locally. The get methods route strings through
 * returnEmptyStringIfNull, lists through returnEmptyListIfNull, and long dates through TStoDT.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Valtelor.Services.Responses.Common;

namespace Valtelor.Services.Responses.Games {
    public class GameLevelResponse : GameDataType {
        public string appVersion;
        public string authorOverride;
        public List<NoteResponse> comments = new List<NoteResponse>();
        public long commentsCount;

        public string description;
        public string difficulty;
        public long dislikesCount;
        public long downloadCount;

        public long endDate;
        private string _gameData;

        public string gameDataSuffix;

        public long gameLevelId;
        public GameObjectListResponse gameObjects;

        public string gameType;
        public AssetShortResponse icon;
        public AssetShortResponse image;

        public long likesCount;
        public string name;
        public AccountShortResponse owner;

        public List<NameStringValueResponse> results = new List<NameStringValueResponse>();

        public ScoreListResponse scores;

        public string splashMessage;
        public string splashTitle;
        public long startDate;

        public TicketListResponse tickets;
        public long ticketsEarned;

        public TutorialResponse tutorial;

        public long updatedDate;
        public UserPermissionsListResponse userPermissionsList;

        public string winnerMessage;

        // primitives
        public bool active;
        public bool allocateTickets;
        public bool assignMission;
        public bool completed;
        public bool hasFlagged;
        public bool hasLiked;

        public bool locked;
        public bool randomizeGameObjects;

        // use constructor to set default specifiers
        public GameLevelResponse() {
            gameLevelId = 0;
            // This line depends on MenuManager.Instance and its AppSettings being available at
            // construction time.
            gameType = MenuManager.Instance.AppSettings.GameType;
            // Enum ToString yields the member name, so action becomes the text DATA.
            action = ActionType.DATA.ToString();
            appVersion = MenuManager.Instance.AppSettings.AppVersion;
        }

        public string gameData {
            get {
                return _gameData;
            }
            set {
                // The id passed along is whatever gameLevelId holds at this moment. If gameData is
                // assigned before gameLevelId, for example during deserialization, the
                // constructor's 0 is queued instead.
                UpdaterService.Instance.QueueGameLevelData( gameLevelId, value );
                // Because the field is cleared, reading gameData right after assigning it returns
                // null rather than the assigned text.
                _gameData = null;
            }
        }

        // safe gettters
        public string getAppVersion() { return returnEmptyStringIfNull( appVersion ); }

        public string getAuthorOverride() { return returnEmptyStringIfNull( authorOverride ); }

        public List<NoteResponse> getComments() { return returnEmptyListIfNull( comments ); }

        public string getDescription() { return returnEmptyStringIfNull( description ); }

        public string getDifficulty() { return returnEmptyStringIfNull( difficulty ); }

        public DateTime getEndDate() { return TStoDT( endDate ); }


        /// <summary>
        /// This getter reads through the gameData property. It sees nothing after the setter ran,
        /// and sees stored text only after SetGameData.
        /// </summary>
        public string getGameData() { return returnEmptyStringIfNull( gameData ); }

        public string getGameDataSuffix() { return returnEmptyStringIfNull( gameDataSuffix ); }

        public string getGameType() { return returnEmptyStringIfNull( gameType ); }

        public string getName() { return returnEmptyStringIfNull( name ); }

        public List<NameStringValueResponse> getResults() { return returnEmptyListIfNull( results ); }

        public string getSplashMessage() { return returnEmptyStringIfNull( splashMessage ); }

        public string getSplashTitle() { return returnEmptyStringIfNull( splashTitle ); }

        public DateTime getStartDate() { return TStoDT( startDate ); }


        public DateTime getUpdatedDate() { return TStoDT( updatedDate ); }

        public string getWinnerMessage() { return returnEmptyStringIfNull( winnerMessage ); }


        /// <summary>
        /// Stores data directly in the backing field and skips the UpdaterService queue.
        /// </summary>
        public void SetGameData( string data ) {
            _gameData = data;
        }
    }
}
