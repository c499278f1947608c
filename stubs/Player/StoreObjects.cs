// The store, social and device objects of the scenes (called from MenusScene.Build and GameplayScene.Build), as a
// Unity scene would hold them. Menus scene (the store object itself is made in AdObjects): the Facebook and
// Twitter containers with their settings assets (no app keys), the location manager beside the LocationContainer, an
// external-link button on the main menu. Gameplay scenes: the dialog root that shows the game's dialogs, the
// controller's choice/info dialog prefabs, and the coin counter on the HUD.
using UnityEngine;

public static class StoreObjects
{
    public static void Add(GameObject uiRoot)
    {
        GameObject social = new GameObject("SocialContainers");
        social.SetActive(false);
        social.AddComponent<FacebookContainer>().settings = ScriptableObject.CreateInstance<FacebookSettings>();
        social.AddComponent<TwitterContainer>().settings = ScriptableObject.CreateInstance<TwitterSettings>();
        social.SetActive(true);

        // LocationContainer broadcasts StartService/StopService to its own object
        GameObject.Find("LocationContainer").AddComponent<LocationManager>();

        GameObject link = new GameObject("WebsiteButton");
        link.transform.parent = uiRoot.transform.Find("MainMenu");
        link.AddComponent<ButtonOpenUrl>().url = "http://www.gamestudio.example/";
    }

    public static void Gameplay(GameController game, GameObject hud)
    {
        GameObject ui = new GameObject("GameUI");
        ui.AddComponent<MessageListener>();
        ui.AddComponent<DialogsActions>();
        game.ChoiceDialogPrefab = MenusScene.ChoiceDialog();
        game.InfoDialogPrefab = MenusScene.InfoDialog();

        GameObject coins = new GameObject("Coins");
        coins.transform.parent = hud.transform;
        GameObject value = new GameObject("Value");
        value.transform.parent = coins.transform;
        coins.AddComponent<TrackTickets>().ticketCount = value.AddComponent<UILabel>();
    }
}
