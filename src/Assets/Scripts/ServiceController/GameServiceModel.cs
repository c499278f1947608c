/*
 * Holds a game level and its objects in a form that XmlSerializer can save and the Unity inspector
 * can show, and converts both to and from the service's response types through explicit casts.
 * Building a level from a GameLevelResponse copies its scalar fields and converts each nested
 * collection through that element type's own cast. Converting back builds new list responses whose
 * counts are taken from the lists they wrap. Marking a level or object for deletion only sets a
 * flag; RemoveItemsReadyForDeletion later prunes flagged objects from the level's list. Each
 * object keeps its name/value pairs as two parallel lists that must stay index-aligned.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

/// <summary>
/// Game level model used both for XML persistence and as the in-memory level; the lowercase public
/// fields are what XmlSerializer writes, while most PascalCase properties are XmlIgnore wrappers
/// over them.
/// </summary>
[Serializable]
public sealed class DefaultGameLevel : IDeletable, IGameLevel {
    /// <summary>
    /// XmlSerializer needs a parameterless constructor; a level built this way keeps the field
    /// initializers, such as the name "new level", locked true and visibility "PUBLIC".
    /// </summary>
    public DefaultGameLevel() {
    }

    /// <summary>
    /// Reads level.owner and level.comments without a null check, so the response must carry both;
    /// the other nested collections are checked before use.
    /// </summary>
    public DefaultGameLevel(GameLevelResponse level) {
        gameLevelId = (int)level.gameLevelId;
        levelName = level.getName();
        levelDescription = level.getDescription();
        winnerMessage = level.getWinnerMessage();
        levelDifficulty = level.getDifficulty();
        likesCount = level.likesCount;
        dislikesCount = level.dislikesCount;
        author = level.owner.display;
        // Goes through the levelData property setter, which also saves the data through ValtelorIO
        // under gameLevelId; gameLevelId is assigned first so that save uses this level's id.
        levelData = level.gameData;
        locked = level.locked;
        completed = level.completed;
        randomize = level.randomizeGameObjects;
        downloadCount = level.downloadCount;
        commentsCount = level.commentsCount;

        List<Comment> comments = new List<Comment>();
        foreach(NoteResponse note in level.comments) {
            comments.Add(new Comment(note));
        }

        this.comments = comments.ToArray();
        owner = level.owner;
        image = (AssetData) level.image;
        icon = (AssetData) level.icon;
        authorOverride = level.authorOverride;
        updatedDate = level.updatedDate;
        startDate = level.startDate;
        endDate = level.endDate;
        splashTitle = level.splashTitle;
        splashText = level.splashMessage;
        hasFlagged = level.hasFlagged;
        hasLiked = level.hasLiked;
        // May store null or empty here; the GameDataSuffix getter turns either into "xml".
        gameDataSuffix = level.getGameDataSuffix();

        // When a nested list or its items are null, the matching field keeps its initialized empty
        // list instead of becoming null.
        if(level.gameObjects != null && level.gameObjects.items != null) {
            foreach(GameObjectResponse levelObj in level.gameObjects.items) {
                DefaultGameLevelObject defaultLevelObject = (DefaultGameLevelObject)levelObj;
                gameObjects.Add(defaultLevelObject);
            }
        }
        // Without a permissions list the visibility stays "PUBLIC" and publicPermissions stays a
        // fresh PermissionsData; userPermissions inside a present list is iterated without a null
        // check.
        if(level.userPermissionsList != null) {
            visibility = level.userPermissionsList.getVisibility();
            this.publicPermissions = (PermissionsData)level.userPermissionsList.publicPermissions;
            foreach(UserPermissionsResponse type in level.userPermissionsList.userPermissions) {
                UserPermissionsData userPermissions = (UserPermissionsData)type;
                permissions.Add(userPermissions);
            }
        }

        if(level.scores != null && level.scores.items != null) {
            foreach(ScoreResponse scoreRes in level.scores.items) {
                ScoreData sd = (ScoreData)scoreRes;
                scores.Add(sd);
            }
        }

        if(level.tickets != null && level.tickets.items != null) {
            foreach(TicketResponse ticketRes in level.tickets.items) {
                TicketData td = (TicketData)ticketRes;
                tickets.Add(td);
            }
        }
        allocateTickets = level.allocateTickets;

        // A tutorial with an empty or null name is ignored, leaving tutorial null.
        if(level.tutorial != null && !string.IsNullOrEmpty(level.tutorial.name)) {
            tutorial = (Tutorial)level.tutorial;
        }
    }

    /*
    * Setters / Getters
    */

    [XmlElement("levelData", Type = typeof(string)), HideInInspector]
    public string levelData {
        // Every assignment also writes the data to storage via ValtelorIO, unlike LevelData and
        // SetLevelData, which only set the backing field.
        set {
            _levelData = value;
            ValtelorIO.SaveGameLevelData(this.gameLevelId, value);
        }
        get {
            return _levelData;
        }
    }
    
    /// <summary>
    /// Maps the string field to the enum; the parse ignores case, so "public" and "PUBLIC" give the
    /// same member, but a string matching no member makes Enum.Parse throw.
    /// </summary>
    [XmlIgnore]
    public PermissionsVisibility Visibility {
        set { 
            visibility = value.ToString(); 
        }
        get { 
            return (PermissionsVisibility)Enum.Parse(typeof(PermissionsVisibility), visibility, true); 
        }
    }
    
    /// <summary>
    /// Same backing field as levelData, but its setter calls SetLevelData and so does not save
    /// anything.
    /// </summary>
    [XmlIgnore]
    public string LevelData {
        get {
            return _levelData;
        }
        set {
            SetLevelData(value);
        }
    }

    [XmlIgnore]
    public int GameLevelId {
        get {
            return gameLevelId;
        }
        set {
            gameLevelId = value;
        }
    }

    [XmlIgnore]
    public string LevelName {
        get {
            return levelName;
        }
        set {
            levelName = value;
        }
    }

    [XmlIgnore]
    public string LevelDescription {
        get {
            return levelDescription;
        }
        set {
            levelDescription = value;
        }
    }
    
    [XmlIgnore]
    public string WinnerMessage {
        get {
            return winnerMessage;
        }
        set {
            winnerMessage = value;
        }
    }

    [XmlIgnore]
    public string LevelDifficulty {
        get {
            return levelDifficulty;
        }
        set {
            levelDifficulty = value;
        }
    }

    [XmlIgnore]
    public long LikesCount {
        get {
            return likesCount;
        }
        set {
            likesCount = value;
        }
    }

    [XmlIgnore]
    public long DislikesCount {
        get {
            return dislikesCount;
        }
        set {
            dislikesCount = value;
        }
    }

    [XmlIgnore]
    public string Author {
        get {
            return author;
        }
        set {
            author = value;
        }
    }

    [XmlIgnore]
    public List<DefaultGameLevelObject> GameObjects {
        get {
            return gameObjects;
        }
        set {
            gameObjects = value;
        }
    }

    [XmlIgnore]
    public TextAsset LevelAsset {
        get {
            return levelAsset;
        }
        set {
            levelAsset = value;
        }
    }

    [XmlIgnore]
    public bool Locked {
        set {
            locked = value;
        }
        get {
            return locked;
        }
    }

    [XmlIgnore]
    public bool Completed {
        set {
            completed = value;
        }
        get {
            return completed;
        }
    }

    [XmlIgnore]
    public string SplashTitle {
        set {
            splashTitle = value;
        }
        get {
            return splashTitle;
        }
    }

    [XmlIgnore]
    public string SplashText {
        set {
            splashText = value;
        }
        get {
            return splashText;
        }
    }

    /// <summary>
    /// Falls back to "xml" when the stored suffix is null or empty; for example, after setting ""
    /// the getter returns "xml" while the field still holds "".
    /// </summary>
    [XmlIgnore]
    public string GameDataSuffix {
        get {
            if(string.IsNullOrEmpty(gameDataSuffix)) {
                return "xml";
            }
            return gameDataSuffix;
        }
        set {
            gameDataSuffix = value;
        }
    }

    /*
    * Serialize
    */

    [XmlElement("gameLevelId", Type = typeof(int))]
    public int gameLevelId;
    
    [XmlElement("levelName", Type = typeof(string))]
    public string levelName = "new level";
    
    [XmlElement("levelDescription", Type = typeof(string)), HideInInspector]
    public string levelDescription = string.Empty;
    
    [XmlElement("winnerMessage", Type = typeof(string)), HideInInspector]
    public string winnerMessage = string.Empty;
    
    [HideInInspector, XmlElement("levelDifficulty", Type = typeof(string))]
    public string levelDifficulty;
    
    [XmlElement("likesCount", Type = typeof(long))]
    [HideInInspector]
    public long likesCount;
    [HideInInspector, XmlElement("dislikesCount", Type = typeof(long))]
    public long dislikesCount;
    
    [XmlElement("author", Type = typeof(string))]
    public string author = string.Empty;

    /// <summary>
    /// Serialized as a "gameObjects" element holding one DefaultGameLevelObject entry per object.
    /// </summary>
    [XmlArray("gameObjects")]
    [XmlArrayItem(typeof(DefaultGameLevelObject))]
    public List<DefaultGameLevelObject> gameObjects = new List<DefaultGameLevelObject>();
    
    [XmlIgnore]
    [HideInInspector]
    public TextAsset levelAsset;
    
    /// <summary>
    /// Single backing store shared by levelData, LevelData and SetLevelData; only the levelData
    /// setter persists it.
    /// </summary>
    private string _levelData;

    /// <summary>
    /// Levels start locked unless the response or saved XML says otherwise.
    /// </summary>
    [XmlElement("locked", Type = typeof(bool))]
    public bool locked = true;

    [XmlElement("completed", Type = typeof(bool))]
    public bool completed;

    [XmlArray("comments")]
    [XmlArrayItem(typeof(Comment))]
    [HideInInspector]
    public Comment[] comments = new Comment[] {};

    [XmlElement("randomize", Type=typeof(bool))]
    public bool randomize;

    /// <summary>
    /// Kept as text so it serializes simply; it must be an enum member name for the Visibility
    /// getter to parse it.
    /// </summary>
    [XmlElement("visibility", Type=typeof(string))]
    [HideInInspector]
    public string visibility = "PUBLIC";

    [XmlArray("permissions")]
    [XmlArrayItem(typeof(UserPermissionsData))]
    [HideInInspector]
    public List<UserPermissionsData> permissions = new List<UserPermissionsData>();

    [XmlElement("publicPermissions", Type=typeof(PermissionsData))]
    [HideInInspector]
    public PermissionsData publicPermissions = new PermissionsData();

    [HideInInspector, XmlElement("downloadCount", Type = typeof(long))]
    public long downloadCount;

    /// <summary>
    /// The XML element name is "commentCount" even though the field is commentsCount, so saved
    /// files use the element name.
    /// </summary>
    [XmlElement("commentCount", Type = typeof(long))]
    [HideInInspector]
    public long commentsCount;

    [XmlElement("hasFlagged", Type = typeof(bool))]
    [HideInInspector]
    public bool hasFlagged;

    [XmlElement("hasLiked", Type = typeof(bool))]
    [HideInInspector]
    public bool hasLiked;

    [XmlElement("splashTitle", Type = typeof(string))]
    [HideInInspector]
    public string splashTitle;

    [HideInInspector, XmlElement("splashText", Type = typeof(string))]
    public string splashText;

    /// <summary>
    /// Neither serialized nor filled from a response; it is only sent outward by the cast to
    /// GameLevelResponse.
    /// </summary>
    [HideInInspector, XmlIgnore]
    public bool assignMission;

    [HideInInspector, XmlElement("image", Type = typeof(AssetData))]
    public AssetData image;

    [XmlElement("icon", Type = typeof(AssetData))]
    [HideInInspector]
    public AssetData icon;

    [XmlElement("updatedDate", Type = typeof(long))]
    [HideInInspector]
    public long updatedDate;

    [XmlElement("startDate", Type = typeof(long))]
    [HideInInspector]
    public long startDate;

    [HideInInspector, XmlElement("endDate", Type = typeof(long))]
    public long endDate;

    [XmlElement("authorOverride", Type = typeof(string))]
    public string authorOverride = string.Empty;

    [HideInInspector]
    [XmlIgnore]
    public byte[] displayImageData;

    [HideInInspector]
    [XmlIgnore]
    public Texture2D displayImage;

    [XmlElement("owner", Type = typeof(AccountShortResponse))]
    public AccountShortResponse owner;

    [XmlArray("scores"), HideInInspector, XmlArrayItem(typeof(ScoreData))]
    public List<ScoreData> scores = new List<ScoreData>();
            
    [XmlArray("tickets"), HideInInspector, XmlArrayItem(typeof(TicketData))]
    public List<TicketData> tickets = new List<TicketData>();

    [XmlElement("allocateTickets", typeof(bool))]
    public bool allocateTickets;

    [HideInInspector, XmlElement("readyForDeletion", typeof(bool))]
    public bool readyForDeletion = false;

    /// <summary>
    /// Not serialized, so a level loaded from XML has no tutorial until one is assigned again.
    /// </summary>
    [HideInInspector, XmlIgnore]
    public Tutorial tutorial;

    [XmlElement("gameDataSuffix", typeof(string))]
    public string gameDataSuffix;

    /// <summary>
    /// Goes through the levelData setter, so a successful conversion also saves the data; with no
    /// asset it returns false and leaves the data unchanged.
    /// </summary>
    public bool ConvertAssetToData() {
        if(levelAsset != null) {
            this.levelData = levelAsset.text.ToString(); 
            return true;
        }
        return false;
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy, so comments, permissions, scores, tickets and the
    /// other reference fields are shared with the original; only the object list is replaced, with
    /// each object copied through its own Copy.
    /// </summary>
    public DefaultGameLevel Copy() {
        DefaultGameLevel levelCopy = (DefaultGameLevel)this.MemberwiseClone();
        levelCopy.GameObjects = new List<DefaultGameLevelObject>();
        foreach(DefaultGameLevelObject obj in this.GameObjects) {
            levelCopy.GameObjects.Add(obj.Copy());
        }
        return levelCopy;
    }

    /// <summary>
    /// Moves a uniformly chosen remaining object into a temporary list until the source is empty,
    /// then refills the same list instance; with three objects the picks are out of 3, then 2, then
    /// 1, so each of the 6 orders is equally likely.
    /// </summary>
    public void shuffleGameObjects() {
        System.Random rnd = new System.Random();
        List<DefaultGameLevelObject> tmpListOfObjs = new List<DefaultGameLevelObject>();

        while(true) {
            if(gameObjects.Count == 0)
                break;
            int randomNumber = rnd.Next(0, gameObjects.Count);
            tmpListOfObjs.Add(gameObjects[randomNumber]);
            gameObjects.RemoveAt(randomNumber);
        }
        gameObjects.AddRange(tmpListOfObjs);
    }

    /// <summary>
    /// Linear scan that returns the first object with a matching id, or null when none matches or
    /// the list is empty.
    /// </summary>
    public DefaultGameLevelObject getLevelObjectById(int id) {
        foreach(DefaultGameLevelObject levelObject in gameObjects) {
            if(levelObject.GameObjectId == id) {
                return levelObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Adds the object only if no stored object already has its id, so duplicate ids are ignored
    /// and the earlier object is kept.
    /// </summary>
    public void addLevelObject(DefaultGameLevelObject levelObject) {
        DefaultGameLevelObject tmpObject = getLevelObjectById(levelObject.GameObjectId);
        if(tmpObject == null) {
            gameObjects.Add(levelObject);
        }
    }

    /// <summary>
    /// Removes the stored object that has the same id, which may be a different instance from the
    /// argument; only the first match goes, and an unknown id does nothing.
    /// </summary>
    public void removeLevelObject(DefaultGameLevelObject levelObject) {
        DefaultGameLevelObject tmpObject = getLevelObjectById(levelObject.GameObjectId);
        if(tmpObject != null) {
            gameObjects.Remove(tmpObject);
        }
    }

    /// <summary>
    /// Sets the data without persisting it; the LevelData setter uses this path.
    /// </summary>
    public void SetLevelData(string data) {
        _levelData = data;
    }

    /// <summary>
    /// Flagged objects are removed first, so only surviving objects are then asked to prune their
    /// own items.
    /// </summary>
    public void RemoveItemsReadyForDeletion() {

        gameObjects.RemoveAll((DefaultGameLevelObject obj) => {
            if(obj.ReadyForDeletion) {
                Debug.Log(string.Format("Game Object: {0} has been deleted!", obj.GameObjectId));
                return true;
            }
            return false;
        });
        foreach(DefaultGameLevelObject obj in gameObjects) {
            obj.RemoveItemsReadyForDeletion();
        }
    }

    [XmlIgnore]
    public bool ReadyForDeletion {
        get {
            return readyForDeletion;
        }
        set {
            // Only setting the flag to true is logged; clearing it with false is silent.
            if(value)
                Debug.Log(string.Format("Level: {0} is scheduled for deletion", this.LevelName));
            readyForDeletion = value;
        }
    }

    public static explicit operator DefaultGameLevel(GameLevelResponse level) {
        return new DefaultGameLevel(level);
    }

    /// <summary>
    /// Reads MenuManager.Instance.AppSettings.GameType, so the menu manager must exist before this
    /// cast runs. Comments, owner, icon, splash text, dates and download, comment and flag/like
    /// state are not copied into the response.
    /// </summary>
    public static explicit operator GameLevelResponse(DefaultGameLevel level) {
        GameLevelResponse gameLevel = new GameLevelResponse();
        gameLevel.gameLevelId = level.GameLevelId;
        gameLevel.gameType = MenuManager.Instance.AppSettings.GameType;
        gameLevel.name = level.LevelName;
        gameLevel.description = level.LevelDescription;
        gameLevel.winnerMessage = level.WinnerMessage;
        gameLevel.difficulty = level.LevelDifficulty;
        gameLevel.likesCount = level.LikesCount;
        gameLevel.dislikesCount = level.DislikesCount;
        // Passes the raw backing data through the levelData getter; GameDataSuffix is sent with
        // its "xml" fallback already applied.
        gameLevel.SetGameData(level.levelData);
        gameLevel.locked = level.Locked;
        gameLevel.completed = level.Completed;
        gameLevel.randomizeGameObjects = level.randomize;
        gameLevel.image = (AssetShortResponse) level.image;
        gameLevel.assignMission = level.assignMission;
        gameLevel.gameDataSuffix = level.GameDataSuffix;

        List<GameObjectResponse> levelObjectList = new List<GameObjectResponse>();
        foreach(DefaultGameLevelObject obj in level.gameObjects) {
            GameObjectResponse tmpObject = (GameObjectResponse)obj;
            levelObjectList.Add(tmpObject);
        }
        // A new list wrapper is built each time, with count set from the list so the two always
        // agree, even when the list is empty.
        gameLevel.gameObjects = new GameObjectListResponse();
        gameLevel.gameObjects.items = levelObjectList;
        gameLevel.gameObjects.count = levelObjectList.Count;

        gameLevel.userPermissionsList = new UserPermissionsListResponse();
        // Visibility is sent as the stored string, not parsed through the enum, so an unparsable
        // value still goes out unchanged.
        gameLevel.userPermissionsList.visibility = level.visibility;
        gameLevel.userPermissionsList.publicPermissions = (PermissionResponse)level.publicPermissions;
        List<UserPermissionsResponse> permissionsList = new List<UserPermissionsResponse>();
        foreach(UserPermissionsData perm in level.permissions) {
            UserPermissionsResponse userPerm = (UserPermissionsResponse)perm;
            permissionsList.Add(userPerm);
        }
        gameLevel.userPermissionsList.userPermissions = permissionsList;

        List<ScoreResponse> scoreList = new List<ScoreResponse>();

        foreach(ScoreData scoreData in level.scores) {
            ScoreResponse scoreRes = (ScoreResponse)scoreData;
            scoreList.Add(scoreRes);
        }
        gameLevel.scores = new ScoreListResponse();
        gameLevel.scores.items = scoreList;
        gameLevel.scores.count = scoreList.Count;
        
        List<TicketResponse> ticketList = new List<TicketResponse>();
        foreach(TicketData ticketData in level.tickets) {
            TicketResponse ticketRes = (TicketResponse)ticketData;
            ticketList.Add(ticketRes);
        }
        gameLevel.tickets = new TicketListResponse();
        gameLevel.tickets.items = ticketList;
        gameLevel.tickets.count = ticketList.Count;

        return gameLevel;
    }
}

/// <summary>
/// One object within a level, holding its settings as parallel key and value lists together with
/// its own scores and tickets.
/// </summary>
[Serializable]
public class DefaultGameLevelObject : IDeletable, IGameLevelObject {
    public DefaultGameLevelObject() {
    }

    /// <summary>
    /// Each response item adds one key and one value at the same index; a null value string is
    /// stored as "", so an item named "speed" with no value gives keys ["speed"] and values [""].
    /// </summary>
    public DefaultGameLevelObject(GameObjectResponse levelObject) {
        gameObjectId = (int)levelObject.gameObjectId;
        if(levelObject.items != null) {
            foreach(NameStringValueResponse item in levelObject.items) {
                string key = item.getName();
                this.keys.Add(key);

                string val = item.getValueString();
                if(val == null)
                    val = string.Empty;
                this.values.Add(val);
            }
        }
        if(levelObject.scores != null && levelObject.scores.items != null) {
            foreach(ScoreResponse scoreRes in levelObject.scores.items) {
                ScoreData sd = (ScoreData)scoreRes;
                scores.Add(sd);
            }
        }

        if(levelObject.tickets != null && levelObject.tickets.items != null) {
            foreach(TicketResponse ticketRes in levelObject.tickets.items) {
                TicketData td = (TicketData)ticketRes;
                tickets.Add(td);
            }
        }
        allocateTickets = levelObject.allocateTickets;
    }

    /// <summary>
    /// Shallow copy: keys, values, scores and tickets are the same list instances as the
    /// original's, so changing one of those lists on the copy also changes the original.
    /// </summary>
    public DefaultGameLevelObject Copy() {
        DefaultGameLevelObject levelObjectCopy = (DefaultGameLevelObject)this.MemberwiseClone();

        return levelObjectCopy;
    }

    /// <summary>
    /// The id is written under the element name "gameLevelObject", not "gameObjectId".
    /// </summary>
    [XmlElement("gameLevelObject", Type = typeof(int))]
    public int gameObjectId;

    [XmlIgnore]
    public int GameObjectId {
        get {
            return gameObjectId; 
        }
        set {
            gameObjectId = value;
        }
    }

    [XmlElement("allocateTickets", typeof(bool))]
    public bool allocateTickets;

    /// <summary>
    /// Called by the level's pruning pass for each object that survives deletion.
    /// </summary>
    public void RemoveItemsReadyForDeletion() {
    }

    [XmlElement("readyForDeletion", typeof(bool))]
    public bool readyForDeletion = false;

    [XmlIgnore]
    public bool ReadyForDeletion {
        get {
            return readyForDeletion;
        }
        set {
            // Only setting the flag to true is logged; clearing it is silent.
            if(value)
                Debug.Log(string.Format("Game Object: {0} is scheduled for deletion", this.GameObjectId));
            readyForDeletion = value;
        }
    }

    /// <summary>
    /// Paired with values by index: keys[i] is the name for values[i], so both lists must be added
    /// to and removed from together.
    /// </summary>
    [XmlArray("keys")]
    [XmlArrayItem(typeof(string))]
    public List<string> keys = new List<string>();
    
    [XmlArray("values")]
    [XmlArrayItem(typeof(string))]
    public List<string> values = new List<string>();

    [HideInInspector, XmlArray("scores"), XmlArrayItem(typeof(ScoreData))]
    public List<ScoreData> scores = new List<ScoreData>();

    [XmlArray("tickets"), HideInInspector, XmlArrayItem(typeof(TicketData))]
    public List<TicketData> tickets = new List<TicketData>();

    public static explicit operator DefaultGameLevelObject(GameObjectResponse levelObject) {
        return new DefaultGameLevelObject(levelObject);
    }

    /// <summary>
    /// Like the level cast, this needs MenuManager.Instance to exist for the game type.
    /// </summary>
    public static explicit operator GameObjectResponse(DefaultGameLevelObject levelObject) {
        GameObjectResponse gameObject = new GameObjectResponse();
        gameObject.gameObjectId = levelObject.gameObjectId;
        gameObject.gameType = MenuManager.Instance.AppSettings.GameType;

        List<NameStringValueResponse> namesAndValues = new List<NameStringValueResponse>();
        // The loop runs over keys.Count and reads values at the same index; with 3 keys and 2
        // values the third read throws ArgumentOutOfRangeException, while extra values beyond
        // keys.Count are dropped.
        for(int findIndex = 0; findIndex < levelObject.keys.Count; ++findIndex) {
            string getName = levelObject.keys[findIndex];
            string getValue = levelObject.values[findIndex];

            NameStringValueResponse nameStringValueResponse = new NameStringValueResponse();
            nameStringValueResponse.name = getName;
            nameStringValueResponse.valueString = getValue;

            namesAndValues.Add(nameStringValueResponse);
        }

        gameObject.SetItems(namesAndValues);
        List<ScoreResponse> scoreList = new List<ScoreResponse>();

        foreach(ScoreData scoreData in levelObject.scores) {
            ScoreResponse scoreRes = (ScoreResponse)scoreData;
            scoreList.Add(scoreRes);
        }
        // Count is taken from the built list, so it matches the items sent even when the object
        // has no scores.
        gameObject.scores = new ScoreListResponse();
        gameObject.scores.items = scoreList;
        gameObject.scores.count = scoreList.Count;
        
        List<TicketResponse> ticketList = new List<TicketResponse>();
        foreach(TicketData ticketData in levelObject.tickets) {
            TicketResponse ticketRes = (TicketResponse)ticketData;
            ticketList.Add(ticketRes);
        }
        gameObject.tickets = new TicketListResponse();
        gameObject.tickets.items = ticketList;
        gameObject.tickets.count = ticketList.Count;
        gameObject.allocateTickets = levelObject.allocateTickets;
        return gameObject;
    }
}
