/*
 * Drives the game's store, coin spending, social log-in, level links, location settings and
 * external links through the real scenes, and checks both what the player sees and what the
 * backend holds. The constructor seeds three purchase items, captures console output, loads the
 * first scene and adds a persistent listener that records every CreateDialog and update-complete
 * message into posted. Each test then presses buttons with Press and waits with Frames or Until.
 * Dialogs, Coins and ServerCoins read back the dialog texts, the HUD and the server's account.
 * Dispose clears the test purchase handler and restores the console before the base class tears
 * down the engine and the backend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Store, hints, social log-in and device jobs through the Player's scenes against the backend stand-in (started
    // here on a free port). The store stand-in answers unpaid unless a test makes it pay (GoogleIAB.TestPurchaseHandler).
    public class StoreTests : BackendHost
    {
        /// <summary>
        /// Purchase code of the only GOOGLE item seeded below, so the product list is expected to
        /// hold just this pack.
        /// </summary>
        const string Pack = "1000coins_fingersoccer_android";
        /// <summary>
        /// Every recorded message in arrival order; Dialogs and the Title checks filter it.
        /// </summary>
        readonly List<MessageParams> posted = new List<MessageParams>();
        /// <summary>
        /// Receives everything written to Console, so tests can look for the game's log lines in
        /// it.
        /// </summary>
        readonly StringWriter console = new StringWriter();
        /// <summary>
        /// Taken when the test object is built, before SetOut, so Dispose can put the real console
        /// back.
        /// </summary>
        readonly TextWriter oldOut = Console.Out;

        public StoreTests()
        {
            // The backend runs in-process on other threads, so each access to its tables is made
            // under the store's lock.
            lock (store.Lock)
            {
                // One item for each purchaseType. The accuracy token's tickets (1) is the cost
                // quoted in the token dialog. The AMAZON pack is present so that the store test
                // shows only the GOOGLE pack being listed.
                store.Put("purchaseItems", new JObject { ["id"] = 1, ["name"] = "Accuracy token", ["purchaseCode"] = "fs_accuracy_token", ["purchaseType"] = "VALTELOR", ["tickets"] = 1 });
                store.Put("purchaseItems", new JObject { ["id"] = 2, ["name"] = "1000 Coins", ["purchaseCode"] = Pack, ["purchaseType"] = "GOOGLE", ["tickets"] = 1000, ["price"] = "0.99" });
                store.Put("purchaseItems", new JObject { ["id"] = 3, ["name"] = "1000 Coins", ["purchaseCode"] = "1000coins_fingersoccer_amazon", ["purchaseType"] = "AMAZON", ["tickets"] = 1000, ["price"] = "0.99" });
            }
            // Redirected before any scene loads, so lines logged during start-up are captured too.
            Console.SetOut(console);
            EngineHost.LoadScene(Scenes.First);
            // Four frames let the first scene finish starting before the recorder is added.
            Frames(4);
            MessageListener listener = new GameObject("recorder").AddComponent<MessageListener>();
            // Kept across scene loads, so messages are still recorded after the menus give way to
            // the game scene.
            UnityEngine.Object.DontDestroyOnLoad(listener.gameObject);
            foreach (string n in new[] { "CreateDialog", NotificationHandler.NOTIFICATION_UPDATE_COMPLETE }) listener.AddMessageAction(n, m => posted.Add(m));
        }

        public override void Dispose()
        {
            // The handler is static and would otherwise make the next test's store answer paid;
            // cleared before the base class disposes.
            GoogleIAB.TestPurchaseHandler = null;
            Console.SetOut(oldOut);
            base.Dispose();
        }

        static void Press(string target, string method, object arg = null)
        {
            // GameObject.Find only returns active objects, so target must name one that is
            // showing; the three frames let the handler's dialogs and menu changes settle.
            GameObject.Find(target).SendMessage(method, arg);
            Frames(3);
        }

        /// <summary>
        /// A CreateDialog message carries its text under Message or, failing that, Text; Message is
        /// taken when both are present.
        /// </summary>
        List<string> Dialogs { get { return posted.Where(m => m.message == "CreateDialog").Select(m => m.HasParameter("Message") ? (string)m["Message"] : (string)m["Text"]).ToList(); } }

        /// <summary>
        /// Reads account 1's ticketsAvailable from the backend's table; the explicit conversion
        /// reads the JSON integer as long.
        /// </summary>
        long ServerCoins { get { lock (store.Lock) return (long)store.Find("accounts", "accountId", 1)["ticketsAvailable"]; } }

        // An account with these coins, logged in from the profile screen; back on the main menu.
        void LogIn(int coins)
        {
            // The credentials are handed straight to the log-in handler; Until then waits, with
            // real HTTP in between, for both the log-in flag and the return to the main menu.
            lock (store.Lock) store.Put("accounts", new JObject { ["accountId"] = 1, ["name"] = "Bea", ["email"] = "bea@example.com", ["password"] = "pw", ["ticketsAvailable"] = coins });
            Press("MainMenu", "OnClickProfile");
            GameObject.Find("ProfileMenu").GetComponent<LogInHandler>().onLogInClicked("bea@example.com", "pw");
            Until(() => MenuManager.Instance.LoginStatus && GameObject.Find("MainMenu") != null);
        }

        void StartGame()
        {
            // Main menu, then single player, then start on the loading screen; the extra frames
            // let the game scene and its HUD come up.
            Press("MainMenu", "OnClickPlay");
            Press("GameModeMenu", "OnClickSinglePlayer");
            Press("LoadingMenu", "OnClickStartGame");
            Frames(4);
        }

        /// <summary>
        /// The coin count as the game's HUD label shows it, read as text.
        /// </summary>
        static string Coins { get { return GameObject.Find("HUD/Coins/Value").GetComponent<UILabel>().text; } }

        [Fact]
        public void TheStoreListsTheServersGooglePacksWithPrices()
        {
            LogIn(0);
            InAppPurchaseScript shop = IAPSingleton.Instance.purchaseScript;
            shop.Init(true, false);
            Frames(2);
            // Two frames after Init, the newest dialog is the lookup notice, shown while products
            // are being fetched.
            Assert.Equal("Looking up the store...", Dialogs.Last());
            Until(() => !shop.FetchingProducts);
            // Only the GOOGLE item survives; its price "0.99" is shown with a dollar sign and its
            // tickets become the pack's coins.
            PurchaseItemData item = Assert.Single(shop.products);
            Assert.Equal(Pack, item.PurchaseCode);
            Assert.Equal("$0.99", item.Price);
            Assert.Equal(1000, item.Tickets);
        }

        [Fact]
        public void AnAccuracyTokenSpendsItsCostOnTheServerAndOnScreen()
        {
            LogIn(20);
            StartGame();
            Assert.Equal("20", Coins);
            Press("GameController", "OnCheatButtonClicked");
            // The cost of 1 is item 1's tickets value.
            Assert.Equal("Would you like to spend 1 coins on an accuracy token?", Dialogs.Last());
            Press("ChoiceDialog(Clone)", "OnClickChoiceOne");
            // The spend is confirmed by the server, so the test waits until the HUD drops from 20
            // to 19 and then checks that the server's account matches.
            Until(() => Coins == "19");
            Assert.Equal(19, ServerCoins);
            Until(() => Dialogs.Last() == "Accuracy bonus will be applied to your next shot.");
        }

        [Fact]
        public void TooFewCoinsOffersTheStoreWhichAnswersUnpaidAndNoCoinsAreAdded()
        {
            LogIn(0);
            StartGame();
            Press("GameController", "OnCheatButtonClicked");
            Press("ChoiceDialog(Clone)", "OnClickChoiceOne");
            // With 0 coins the server refuses the spend. Dismissing that alert brings up the store
            // offer, and accepting it goes to the store, which answers unpaid because no purchase
            // handler is set.
            Until(() => Dialogs.Last() == "Not enough tickets");
            Press("AlertDialog(Clone)", "OnClickOk");
            Assert.StartsWith("You do not have enough coins", Dialogs.Last());
            Press("ChoiceDialog(Clone)", "OnClickChoiceOne");
            Until(() => Dialogs.Last() == "Unable to make purchases right now.");
            // Ten more frames give any late credit a chance to appear before the test checks that
            // nothing was added on screen, on the server or in the tickets table.
            Frames(10);
            Assert.Equal("0", Coins);
            Assert.Equal(0, ServerCoins);
            lock (store.Lock) Assert.Empty(store.Get("tickets"));
        }

        [Fact]
        public void APaidPurchaseCountsOnlyWithAReceiptTheStoreRegistered()
        {
            LogIn(0);
            InAppPurchaseScript shop = IAPSingleton.Instance.purchaseScript;
            shop.Init(false, false);
            Until(() => !shop.FetchingProducts);
            int n = 0;
            // Every purchase gets a new token: n is incremented before it is joined, so the first
            // purchase is token-1 and the second token-2.
            GoogleIAB.TestPurchaseHandler = sku => new GooglePurchase { productId = sku, purchaseToken = "token-" + ++n, originalJson = "{\"productId\":\"" + sku + "\"}" };

            // paid at the store, but the server never heard of this receipt
            shop.PurchaseProduct(shop.products[0]);
            // token-1 was never registered, so the server refuses it and neither the server nor
            // the local profile gains coins.
            Until(() => Dialogs.Contains("The purchase receipt could not be verified"));
            Assert.Equal(0, ServerCoins);
            Assert.Equal(0, MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable);

            // the store's side registers the next receipt with the server
            using (var http = new HttpClient())
                http.PostAsync(Host + "/_state/receipts", new StringContent("{\"receiptToken\":\"token-2\",\"purchaseCode\":\"" + Pack + "\",\"purchaseProvider\":\"GOOGLE\"}", Encoding.UTF8)).Result.EnsureSuccessStatusCode();
            // The handler issues token-2, which the backend now knows with this pack's code, so
            // the server credits the pack's 1000 tickets and the profile follows.
            shop.PurchaseProduct(shop.products[0]);
            Until(() => Dialogs.Contains("Your purchase was successful."));
            Assert.Equal(1000, ServerCoins);
            Assert.Equal(1000, MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable);
        }

        [Fact]
        public void FacebookAndTwitterLogInFailWithTheirAlertsAndTheUserStaysLoggedOut()
        {
            // No one is logged in; each social button ends in its own failure alert, which is
            // dismissed before the next try.
            Press("MainMenu", "OnClickProfile");
            Press("ProfileMenu", "OnClickFB");
            Until(() => posted.Any(m => (string)m["Title"] == "Facebook Login Failed"));
            Press("AlertDialog(Clone)", "OnClickOk");
            Press("ProfileMenu", "OnClickTwitter");
            Until(() => posted.Any(m => (string)m["Title"] == "Twitter Login Failed"));
            // Both failures leave no account: the log-in flag is false, the account id stays 0 and
            // the profile screen is still open.
            Assert.False(MenuManager.Instance.LoginStatus);
            Assert.Equal(0, MenuManager.Instance.LoginAccountId);
            Assert.NotNull(GameObject.Find("ProfileMenu"));
        }

        // A level link (the device hands the game a level id) fetches that level from the server's shared levels
        // (mission 0, game 0, pack -2) and opens its preview.
        void OpenLevelLink(int levelId)
        {
            // Two shared levels, so the preview's title shows which id was honoured: 77 gives
            // Canyon and 78 gives Ridge.
            lock (store.Lock) store.Put("missions", JObject.Parse("{'missionId':0,'games':[{'gameId':0,'packs':[{'packId':-2,'levels':[{'gameLevelId':77,'name':'Canyon'},{'gameLevelId':78,'name':'Ridge'}]}]}]}"));
            // Sends the level id as the device would hand it to the game.
            Press("EtceteraContainer", "loadLevel", levelId);
            Until(() => GameObject.Find("LevelPreviewMenu") != null, "the level preview shows");
        }

        [Fact]
        public void ALevelLinkPreviewsThatLevelWhoseShareNeedsAFacebookLogInThatFailsAndBackReturns()
        {
            OpenLevelLink(78);
            Assert.Equal("Ridge", GameObject.Find("LevelPreviewMenu/title").GetComponent<UILabel>().text);
            Press("LevelPreviewMenu", "OnClickShare");
            Until(() => posted.Any(m => (string)m["Title"] == "Facebook Login Failed"), "the Facebook log-in fails");
            // Before the log-in fails, the share writes its invite link under Host to the console,
            // and the server stores exactly one invite link for level 78.
            Assert.Contains("Facebook Share - Link: " + Host + "/invite/", console.ToString());
            lock (store.Lock) Assert.Equal(78, (long)store.Get("inviteLinks").Single()["gameLevelId"]);
            // The analytic arrives by HTTP after the alert, so the test waits for it instead of
            // asserting at once.
            Until(() => { lock (store.Lock) return store.Get("analytics").Any(a => (string)a["tag"] == "Level_Shared_FB" && (string)a["customId"] == "78"); }, "the share analytic names the level");
            Press("AlertDialog(Clone)", "OnClickOk");
            // Back from a preview opened by a link returns to the main menu.
            Press("LevelPreviewMenu", "OnClickBack");
            Assert.NotNull(GameObject.Find("MainMenu"));
        }

        [Fact]
        public void PlayOnALevelPreviewStartsTheGame()
        {
            OpenLevelLink(77);
            Assert.Equal("Canyon", GameObject.Find("LevelPreviewMenu/title").GetComponent<UILabel>().text);
            Press("LevelPreviewMenu", "OnClickPlay");
            // Waits for both the scene name and the controller, since the scene loads over several
            // frames.
            Until(() => Application.loadedLevelName == "GamePlay" && GameController.Instance != null, "the game loads");
        }

        [Fact]
        public void LocationFromSettingsStartsTheServiceWhichADeviceWithoutGpsTurnsOff()
        {
            // Location is switched on before the settings open, so the account screen's enabled
            // toggle starts set.
            LocationContainer.Instance.LocationsEnabled = true;
            Press("MainMenu", "OnClickSettings");
            Press("SettingsMenu", "OnClickAccount");
            SettingsAccountActions account = GameObject.Find("SettingsAccountMenu").GetComponent<SettingsAccountActions>();
            Assert.True(account.locationEnabled.value);
            // Setting the disabled toggle turns location off and logs that the service stopped.
            account.locationDisabled.value = true;
            Assert.False(LocationContainer.Instance.LocationsEnabled);
            Assert.Contains("Location Service has stopped", console.ToString());
            // Turning it back on starts the service; this device has no GPS, so the attempt is
            // logged as denied and location turns off again.
            account.locationEnabled.value = true;
            Assert.Contains("User denied access to location service.", console.ToString());
            Assert.False(LocationContainer.Instance.LocationsEnabled);
        }

        [Fact]
        public void ExternalLinksOpenTheBrowserAndHowToPlaysItsVideo()
        {
            // Each link is logged as an OpenURL line (or a movie or web-view line), and the
            // captured console is searched for them after every press.
            Press("MainMenu", "OnClickAbout");
            Press("WebsiteButton", "OnClickOpenUrl");
            Press("MainMenu", "OnClickHowTo");
            Press("HowToMenu", "OnClickDocument", "rules.pdf");
            Press("HowToMenu", "OnClickVideo", "1");
            GameObject.Find("HowToMenu").GetComponent<HowToActions>().PlayVideoURL("http://www.youtube.com/watch?v=abc");
            string log = console.ToString();
            Assert.Contains("OpenURL: http://www.gamestudio.example/about/", log);
            // The trailing newline shows that this URL ends at the site's root, so the about
            // page's longer URL cannot satisfy the check; "\r" is removed so the match holds with
            // either line ending.
            Assert.Contains("OpenURL: http://www.gamestudio.example/\n", log.Replace("\r", ""));
            Assert.Contains("OpenURL: " + Host + "/game/fingerfootball/rules.pdf", log);
            // OnClickVideo with "1" plays a local movie file, while PlayVideoURL opens the given
            // address in a web view.
            Assert.Contains("[movie] Kickoffs.mp4", log);
            Assert.Contains("EtceteraAndroid.showWebView: http://www.youtube.com/watch?v=abc", log);
        }
    }
}
