// The multiplayer objects the scenes hold: in the menus scene ("EntryScene", kept across scenes as the singleton it is)
// the reconnection manager with its lost-connection dialog prefab; in a multiplayer match the alerts that
// MultiplayerDialogActions shows and hides (waiting for the other player, lost connection, reconnection failed).
using UnityEngine;

public static class NetObjects
{
    public static void Menus()
    {
        GameObject go = new GameObject("FFReConnectionMgr");
        go.SetActive(false); // serialized fields are in place before Awake, as in a loaded scene
        go.AddComponent<FFReConnectionMgr>().lostConnectionPrefab = MenusScene.BasicDialog("LostConnectionDialog", false);
        go.SetActive(true);
    }

    public static void Gameplay()
    {
        GameObject go = new GameObject("MultiplayerDialogs");
        go.SetActive(false);
        MultiplayerDialogActions alerts = go.AddComponent<MultiplayerDialogActions>();
        alerts.waitAlert = Alert(go, "WaitAlert", FFMessageHandler.WAIT_FOR_OTHER_PLAYERS);
        alerts.lostConnAlert = Alert(go, "LostConnectionAlert", FFMessageHandler.LOST_CONNECTION_WITH_PLAYER);
        alerts.retryConnAlert = Object.Instantiate(MenusScene.BasicDialog("RetryConnectionAlert", true));
        alerts.retryConnAlert.name = "RetryConnectionAlert";
        alerts.retryConnAlert.transform.parent = go.transform;
        alerts.retryConnAlert.SetActive(false);
        go.SetActive(true);
    }

    // an alert with its text, hidden until shown
    static GameObject Alert(GameObject parent, string name, string text)
    {
        GameObject go = new GameObject(name);
        go.tag = "Dialog";
        go.transform.parent = parent.transform;
        GameObject label = new GameObject("Text");
        label.transform.parent = go.transform;
        label.AddComponent<UILabel>().text = text;
        go.SetActive(false);
        return go;
    }
}
