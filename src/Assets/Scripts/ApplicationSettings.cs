using UnityEngine;

/// <summary>
/// The application's settings asset (MenuManager.AppSettings / APIHandler.AppSettings): the backend host and keys,
/// versions, the relay and game-server addresses, the gameplay scene and build switches. Shipped as Resources/Settings/ApplicationSettings.json.
/// </summary>
public class ApplicationSettings : ScriptableObject
{
    public enum HOST_MODE { PRODUCTION, TEST, DEVELOPMENT }

    public string AppName;
    public long AppID;
    public string AppKey;
    public string AppVersion = "1.0";
    public string apiVersion = "3.0";
    public string GameType;

    public HOST_MODE HostMode = HOST_MODE.TEST;
    public string HostMachine;
    public string RelayHost;        // the Synerex relay (PFConstants.SYNEREX_HOST / SYNEREX_PORT)
    public int RelayPort;
    public string GameServerAddress; // where a host's PFTNet game server listens and its players connect (PFTNManager)
    public int GameServerPort;
    public string GameScene;

    public bool AmazonBuild;
    public bool debugMode;
    public bool EnablePushNotifications;
    public string AndroidPublicKey;

    public bool GamePlayRequiresLevelData;
    public bool GamePlayRequiresObjectData;
    public int PerHintTicketCost;
    public float BaseScrollViewSpeed = 1f;
}
