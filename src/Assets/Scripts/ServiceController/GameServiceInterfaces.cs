/// <summary>A model item that can be marked for deletion and sweeps its marked children.</summary>
public interface IDeletable {
    bool ReadyForDeletion { get; set; }
    void RemoveItemsReadyForDeletion();
}

/// <summary>Marker of a game level model.</summary>
public interface IGameLevel {
}

/// <summary>Marker of a game level object model.</summary>
public interface IGameLevelObject {
}

/// <summary>A profile's name and team logo (UserProfileData.initUserProfileData).</summary>
public interface IUserProfileData {
    string pUserNameStr { get; }
    string pTeamLogoStr { get; }
}
