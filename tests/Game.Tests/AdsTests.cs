using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using StandIn.Server;
using UnityEngine;
using Valtelor;
using Xunit;

namespace Game.Tests
{
    // Ads and the asset cache through the menus scene: the ad plan (global configs), the two ad services, the main
    // menu's banner cycler, the click, the interstitial, the image caches and ValtelorIO, against the server stand-in.
    public class AdsTests : BackendHost
    {
        /// <summary>
        /// Image bytes served for every ad, icon and cache asset the tests seed.
        /// </summary>
        static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAIAAAB7QOjdAAAAEElEQVR4nGP4z8DAwMDAAAAHAgEAFpZ5sgAAAABJRU5ErkJggg==");
        public override void Dispose() { GoogleIAB.TestPurchaseHandler = null; base.Dispose(); backend.Stop(); }

        void Plan(string banner, string full = "VALTELOR")
        {
            // The AdMob unit ids and keywords are read back by the first test, e.g. this id as
            // androidBannerAdUnitId.
            store.Put("globalConfigs", JObject.FromObject(new { globalConfigId = AdObjects.AdMobBanner, setting = "ca-app-pub-test/1" }));
            store.Put("globalConfigs", JObject.FromObject(new { globalConfigId = AdObjects.AdMobInterstitial, setting = "ca-app-pub-test/2" }));
            store.Put("globalConfigs", JObject.FromObject(new { globalConfigId = AdObjects.Keywords, setting = "game,strategy" }));
            // banner and full are comma-separated service lists, e.g. "ADMOB,VALTELOR" reads back
            // as [ADMOB, VALTELOR] from CurrentAdServices. The interstitial defaults to VALTELOR
            // alone.
            store.Put("globalConfigs", JObject.FromObject(new { globalConfigId = AdObjects.Banner, setting = banner }));
            store.Put("globalConfigs", JObject.FromObject(new { globalConfigId = AdObjects.Interstitial, setting = full }));
        }

        void Ad(int n, string layout = "click_banner", string info = "")
        {
            // Stores adN.png and iconN.png separately so Hits can count fetches of each.
            foreach (string image in new[] { "ad", "icon" })
                store.Put("assets", JObject.FromObject(new { path = "ads/" + image + n + ".png", base64 = Convert.ToBase64String(Png) }));
            // gameData is serialized to JSON and then quoted as a JSON string, so the ad record
            // holds it as text. Its CLICK action URL and 5 points are what the click tests later
            // expect in OpenURL and in scores.
            store.Put("ads", JObject.Parse("{title:'Ad " + n + "', games:[{packs:[{levels:[{gameDataSuffix:'" + layout + "', image:{fullURL:'"
                + Host + "/assets/ads/ad" + n + ".png'}, icon:{fullURL:'" + Host + "/assets/ads/icon" + n + ".png'}, gameData:" + Newtonsoft.Json.JsonConvert.ToString(
                Newtonsoft.Json.JsonConvert.SerializeObject(new { type = "CLICK", action = Host + "/click/ad" + n, info = info, points = 5 })) + "}]}]}]}"));
        }

        long Hits(string image) { lock (store.Lock) return (long?)store.Find("assets", "path", "ads/" + image + ".png")["hits"] ?? 0; }

        void StartScene()
        {
            EngineHost.LoadScene(Scenes.First);
            // Two frames let the scene's start-up run before the test acts.
            Frames(2);
        }

        /// <summary>
        /// Looked up on each use because the menus holding the slot and the dialog are destroyed
        /// and rebuilt.
        /// </summary>
        static AdCycler Slot { get { return GameObject.Find("AdSlot").GetComponent<AdCycler>(); } }

        static InterstitialAdDialog Interstitial { get { return GameObject.Find("InterstitialAdDialog").GetComponent<InterstitialAdDialog>(); } }

        /// <summary>
        /// Counts lines of captured output that begin with the given prefix.
        /// </summary>
        static int Count(StringWriter output, string line) { return output.ToString().Split('\n').Count(l => l.StartsWith(line)); }

        // a single-player match started from the main menu and won at once, as MatchTests end one: the stats screen
        static void PlayAMatchToItsEnd()
        {
            // Each entry names an object and the method to send it, e.g. "MainMenu.OnClickPlay"
            // sends OnClickPlay to MainMenu; three frames let each menu change settle.
            foreach (string press in new[] { "MainMenu.OnClickPlay", "GameModeMenu.OnClickSinglePlayer", "LoadingMenu.OnClickStartGame" })
            { GameObject.Find(press.Split('.')[0]).SendMessage(press.Split('.')[1]); Frames(3); }
            Frames(4);
            // One increment per enemy the rules require at the base, numberOfEnemiesTouchBase in
            // all.
            for (int i = 0; i < RuleController.Instance.numberOfEnemiesTouchBase; i++) GameController.Instance.leftSide_Team.IncrementMyUnitsReachedEnemyBase();
        }

        [Fact]
        public void MainMenuLoadsTheAdPlanAndStartsAdMobAloneWhereALayoutListsIt()
        {
            Plan("ADMOB,VALTELOR");
            StartScene();
            // Waits for AdMob, the one service expected to start.
            Until(() => AdMobService.Instance.isEnabled);
            // Two more frames, so a Valtelor start, had one happened, would show before the
            // assertion.
            Frames(2);
            Assert.False(ValtelorAdService.Instance.isEnabled);
            ValtelorAdManager m = ValtelorAdManager.Instance;
            // The banner list comes from "ADMOB,VALTELOR" and the interstitial list from Plan's
            // default.
            Assert.Equal(new[] { AdServices.ADMOB, AdServices.VALTELOR }, m.CurrentAdServices(AdLayoutType.click_banner));
            Assert.Equal(new[] { AdServices.VALTELOR }, m.CurrentAdServices(AdLayoutType.click_full));
            Assert.Equal("ca-app-pub-test/1", AdMobService.Instance.androidBannerAdUnitId);
            // "game,strategy" splits into two keywords.
            Assert.Equal(new[] { "game", "strategy" }, AdMobService.Instance.defaultKeywords);
        }

        [Fact]
        public void AnAdPlanWhoseFirstConfigRequestErrsStillStartsTheListedService()
        {
            Plan("ADMOB,VALTELOR");
            backend.Stop();   // the server is down for the first request, the AdMob keywords
            var output = new StringWriter(); TextWriter old = Console.Out; Console.SetOut(output);
            try
            {
                StartScene();
                // Waits for the logged request error before the server comes back.
                Until(() => output.ToString().Contains("ended with an ERROR."));
            }
            finally { Console.SetOut(old); }
            // With the server back, AdMob must still start with both services listed for banners.
            backend.Start();
            Until(() => AdMobService.Instance.isEnabled);
            Assert.Equal(new[] { AdServices.ADMOB, AdServices.VALTELOR }, ValtelorAdManager.Instance.CurrentAdServices(AdLayoutType.click_banner));
        }

        [Fact]
        public void AnAdMobBannerWithNoFillIsRequestedOnceATurnAndTheSlotTriesAgain()
        {
            Plan("ADMOB");
            StartScene();
            var output = new StringWriter(); TextWriter old = Console.Out; Console.SetOut(output);
            // Three failures show the slot keeps turning after No fill. The equality below means
            // each ADMOB turn made exactly one banner request.
            try { Until(() => Count(output, "AdCycler: ADMOB ad failed to load, trying the next service") >= 3); } finally { Console.SetOut(old); }
            Assert.Contains("AdMobService: HandleFailedToReceiveAd event received with message: No fill", output.ToString());
            Assert.Equal(Count(output, "AdCycler: showing ADMOB ad"), Count(output, "AdMobService: Requesting banner"));
        }

        [Fact]
        public void TheBannerCyclesTheTwoAdsEachDrawingItsOwnLargeImage()
        {
            Plan("VALTELOR");
            Ad(1); Ad(2);
            StartScene();
            // Precondition of this check: a screen at least 1024 wide.
            Assert.True(Screen.width >= 1024);
            var shown = new List<int>();
            Until(() =>
            {
                // Records each distinct ad as the slot cycles. The wait ends once both ads have
                // shown and the server has served both icons.
                if (Slot.currentAd != null && !shown.Contains(Slot.currentAd.levelId)) shown.Add(Slot.currentAd.levelId);
                return shown.Count == 2 && Hits("icon1") > 0 && Hits("icon2") > 0;
            }, "both ads drew their own large image");
            // The ad on show holds a loaded image.
            Assert.True(Slot.currentAd.adImage.actualImage != null);
        }

        [Fact]
        public void NextServiceRotatesAndSkipsANetworkWithNothingReady()
        {
            StartScene();
            ValtelorAdManager m = ValtelorAdManager.Instance;
            // Given a unit id and started by hand, AdMob has a banner ready without any ad plan.
            AdMobService.Instance.androidBannerAdUnitId = "unit";
            AdMobService.Instance.StartService();
            m.bannerAdServices = new List<AdServices> { AdServices.ADMOB, AdServices.VALTELOR };
            // Valtelor has no ads: AdMob every time
            Assert.Equal(AdServices.ADMOB, m.NextAdService(AdLayoutType.click_banner));
            Assert.Equal(AdServices.ADMOB, m.NextAdService(AdLayoutType.click_banner));
            // no services listed: the previous one stands
            m.bannerAdServices = new List<AdServices>();
            Assert.Equal(AdServices.ADMOB, m.NextAdService(AdLayoutType.click_banner));
            // nothing ready anywhere: the previous one stands
            AdMobService.Instance.StopService();
            m.bannerAdServices = new List<AdServices> { AdServices.VALTELOR, AdServices.ADMOB };
            // With AdMob stopped and Valtelor holding no ads, no banner service is ready.
            Assert.False(m.AdsAvailableFor(AdLayoutType.click_banner));
            Assert.Equal(AdServices.ADMOB, m.NextAdService(AdLayoutType.click_banner));
        }

        [Fact]
        public void TheBannerSlotTakesTurnsWithAChallengeWhoseBannerOpensTheMissionPreview()
        {
            Plan("VALTELOR");
            Ad(1);
            long mission;
            lock (store.Lock)
            {
                // Seeds an account, a one-level mission and an invitation of that account to the
                // mission, so logging in makes a mission available to the slot.
                long bea = (long)store.Put("accounts", JObject.Parse("{name:'bea', email:'bea@example.com', password:'pw'}"))["accountId"];
                mission = (long)store.Put("missions", JObject.Parse("{title:'Cup', games:[{packs:[{levels:[{name:'L1'}]}]}]}"))["missionId"];
                store.Put("invites", JObject.FromObject(new { missionId = mission, accountId = bea, status = "INVITED", updated = Store.Now }));
            }
            StartScene();
            // logged in from the profile screen (the main menu and its slot go away and come back)
            foreach (string press in new[] { "MainMenu.OnClickProfile", "ProfileMenu.OnClickLogin" }) { GameObject.Find(press.Split('.')[0]).SendMessage(press.Split('.')[1]); Frames(3); }
            GameObject.Find("emailField").GetComponent<UIInput>().value = "bea@example.com";
            GameObject.Find("passwordField").GetComponent<UIInput>().value = "pw";
            GameObject.Find("ProfileMenu").SendMessage("OnClickSave");
            Until(() => MissionService.Instance.MissionsAvailable && GameObject.Find("MainMenu") != null);
            // The slot shows the mission first with no ad, then an ad, then the mission again.
            Until(() => Slot.currentMission != null && Slot.currentAd == null);
            Assert.Equal(mission, Slot.currentMission.Mission.missionId);
            Until(() => Slot.currentAd != null && Slot.currentMission == null);   // then an ad, in turn
            Until(() => Slot.currentMission != null);
            EngineHost.Tap(new Vector2(640, 40));   // on the banner at the bottom of the screen
            Frames(3);
            // The tap sets MenuManager's mission id and opens the preview, whose title then loads
            // from the server.
            Assert.Equal((int)mission, MenuManager.Instance.MissionId);
            MissionDetailActions preview = GameObject.Find("MissionPreviewMenu").GetComponent<MissionDetailActions>();
            Until(() => preview.title.text == "Cup");
        }

        [Fact]
        public void AdClickOpensTheTrackingUrlAndScoresTheAdOnTheServer()
        {
            Plan("VALTELOR");
            Ad(1);
            StartScene();
            Until(() => Slot.currentAd != null && Slot.currentAd.adData != null);
            AdWrapper ad = Slot.currentAd;
            var output = new StringWriter(); TextWriter old = Console.Out; Console.SetOut(output);
            // PreviewAd on a plain click ad opens the tracking URL at once, with a deviceId query
            // added to the ad's action URL.
            try { ValtelorAdManager.Instance.PreviewAd(ad); Frames(1); } finally { Console.SetOut(old); }
            Assert.Contains("OpenURL: " + Host + "/click/ad1?deviceId=", output.ToString());
            // The score arrives asynchronously, so the test waits for exactly one record, then
            // checks its level and the 5 points set in Ad.
            Until(() => { lock (store.Lock) return store.Get("scores").Count == 1; });
            lock (store.Lock) { JObject s = store.Get("scores")[0]; Assert.Equal(ad.levelId, (int)s["gameLevelId"]); Assert.Equal(5, (int)s["points"]); }
        }

        [Fact]
        public void AdWithInfoScoresOnlyWhenLearnMoreIsPressed()
        {
            Plan("VALTELOR");
            // Non-empty info makes the preview show a dialog instead of opening the URL.
            Ad(1, "click_banner", Host + "/info/ad1");
            StartScene();
            Until(() => Slot.currentAd != null && Slot.currentAd.adData != null);
            AdWrapper ad = Slot.currentAd;
            ValtelorAdManager.Instance.PreviewAd(ad);
            MultibuttonDialog dialog = GameObject.Find("MultibuttonDialog").GetComponent<MultibuttonDialog>();
            // a click's score is in within tens of ms (the test above): 2 s of frames with the dialog up score nothing
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Ends after 2 s or on an early score, whichever comes first; the assertions then
            // require no score.
            Until(() => { lock (store.Lock) return clock.Elapsed.TotalSeconds > 2 || store.Get("scores").Count > 0; });
            Assert.True(dialog.isActive());
            lock (store.Lock) Assert.Empty(store.Get("scores"));
            // learn more, tapped where the dialog draws it
            string row = EngineHost.GuiRows.Single(r => r.StartsWith("[learn more] tap "));
            // EngineHost reports where the GUI drew the button. The text after the last " tap "
            // splits into x and y, e.g. a row ending " tap 512 300" taps (512, 300).
            string[] at = row.Substring(row.LastIndexOf(" tap ") + 5).Split(' ');
            EngineHost.Tap(new Vector2(float.Parse(at[0]), float.Parse(at[1])));
            Until(() => { lock (store.Lock) return store.Get("scores").Count == 1; });
            Assert.False(dialog.isActive());
            lock (store.Lock) { JObject s = store.Get("scores")[0]; Assert.Equal(ad.levelId, (int)s["gameLevelId"]); Assert.Equal(5, (int)s["points"]); }
        }

        [Fact]
        public void RemoveAdsUnpaidLeavesAdMobRunningAndPaidWithAReceiptStopsIt()
        {
            Plan("ADMOB,VALTELOR");
            lock (store.Lock)
            {
                store.Put("accounts", JObject.Parse("{name:'bea', email:'bea@example.com', password:'pw'}"));
                // A Google product for disabling ads, the single product the shop is expected to
                // fetch.
                store.Put("purchaseItems", JObject.Parse("{name:'No ads', purchaseCode:'disable_ads_android', purchaseType:'GOOGLE', price:'1.99'}"));
            }
            StartScene();
            GameObject.Find("MainMenu").SendMessage("OnClickProfile");
            Frames(3);
            // Logs in through the handler directly; the wait also needs AdMob running before the
            // purchase.
            GameObject.Find("ProfileMenu").GetComponent<LogInHandler>().onLogInClicked("bea@example.com", "pw");
            Until(() => MenuManager.Instance.LoginStatus && AdMobService.Instance.isEnabled);
            InAppPurchaseScript shop = IAPSingleton.Instance.purchaseScript;
            shop.Init(false, false);
            Until(() => !shop.FetchingProducts);
            PurchaseItemData noAds = Assert.Single(shop.products);
            shop.PurchaseProduct(noAds);   // the store answers unpaid
            Frames(5);
            // An unpaid purchase leaves AdsDisabled at 0 and AdMob still on.
            Assert.Equal(0, PlayerPrefs.GetInt("AdsDisabled", 0));
            Assert.True(AdMobService.Instance.isEnabled);

            // the store pays, and its side registers the receipt with the server
            GoogleIAB.TestPurchaseHandler = sku => new GooglePurchase { productId = sku, purchaseToken = "token-1", originalJson = "{}" };
            using (var http = new System.Net.Http.HttpClient())
                http.PostAsync(Host + "/_state/receipts", new System.Net.Http.StringContent(
                    "{receiptToken:'token-1', purchaseCode:'disable_ads_android', purchaseProvider:'GOOGLE'}")).Result.EnsureSuccessStatusCode();
            shop.PurchaseProduct(noAds);
            Until(() => PlayerPrefs.GetInt("AdsDisabled", 0) == 1);
            Frames(2);
            Assert.False(ValtelorAdService.Instance.isEnabled || AdMobService.Instance.isEnabled);
            // StartServices after the purchase must not bring either service back.
            ValtelorAdManager.Instance.StartServices();
            Assert.False(ValtelorAdService.Instance.isEnabled || AdMobService.Instance.isEnabled);
        }

        [Fact]
        public void AMatchsEndOpensTheInterstitialWhoseAdATapOpensScoresAndCloses()
        {
            Plan("VALTELOR", "VALTELOR");
            Ad(3, "click_full");
            StartScene();
            // Waits until the interstitial layout has an ad before playing.
            Until(() => ValtelorAdManager.Instance.AdsAvailableFor(AdLayoutType.click_full));
            PlayAMatchToItsEnd();
            Until(() => Interstitial.isActive() && Interstitial.adCycler.CurrentAd != null, "the interstitial shows its ad");
            Assert.Equal(0f, Time.timeScale);   // the stats screen stops the match's time
            AdWrapper ad = Interstitial.adCycler.CurrentAd;
            Assert.Equal(AdLayoutType.click_full, ad.adType);
            var output = new StringWriter(); TextWriter old = Console.Out; Console.SetOut(output);
            try { EngineHost.Tap(new Vector2(640, 360)); Frames(2); } finally { Console.SetOut(old); }   // on the full-screen ad
            Assert.Contains("OpenURL: " + Host + "/click/ad3?deviceId=", output.ToString());
            // The tap also closes the interstitial; the score for the ad's level arrives later.
            Assert.False(Interstitial.isActive());
            Until(() => { lock (store.Lock) return store.Get("scores").Any(x => (int)x["gameLevelId"] == ad.levelId); });
        }

        [Fact]
        public void AnInterstitialWhoseAdMobAdFailsAsksTheLayoutsNextRunningService()
        {
            // AdMob is listed first for interstitials, and no Valtelor ads are seeded.
            Plan("VALTELOR", "ADMOB,VALTELOR");
            StartScene();
            Until(() => ValtelorAdManager.Instance.AdsAvailableFor(AdLayoutType.click_full));
            var output = new StringWriter(); TextWriter old = Console.Out; Console.SetOut(output);
            try
            {
                PlayAMatchToItsEnd();
                // Waits for the first AdMob failure on the interstitial, then three frames for the
                // next service choice.
                Until(() => Interstitial.isActive() && Count(output, "AdCycler: ADMOB ad failed to load, trying the next service") == 1);
                Frames(3);
            }
            finally { Console.SetOut(old); }
            // AdMob runs alone (it wins over Valtelor), so NextAdService gives AdMob again
            Assert.Equal(2, Count(output, "AdCycler: showing ADMOB ad 0 (click_full)"));
        }

        [Fact]
        public void ImageCacheEvictsOldestFirstAndReadsItsDiscCopy()
        {
            // Three assets, one more than the cache limit set below.
            for (int n = 1; n <= 3; n++) store.Put("assets", JObject.FromObject(new { path = "ads/ad" + n + ".png", base64 = Convert.ToBase64String(Png) }));
            StartScene();
            ImageCache cache = MenuManager.Instance.caches.getCache("ProfileImages");
            // With a limit of two, the third fetch must evict one image.
            cache.maxCacheCount = 2;
            var a = new List<ImageAsset>();
            for (int n = 1; n <= 3; n++)
            {
                a.Add(MenuManager.Instance.caches.GetAsset("ProfileImages", Host + "/assets/ads/ad" + n + ".png"));
                // Fetched one at a time, each waited on, so the cache's order is ad1, ad2, ad3.
                Until(() => a.Last().assetStatus == AssetStatus.COMPLETE);
            }
            // the first one in went out; the other two stay
            Assert.Equal(new[] { AssetStatus.UNFETCHED, AssetStatus.COMPLETE, AssetStatus.COMPLETE }, a.Select(x => x.assetStatus));
            Assert.Null(a[0].actualImage);
            // The disc copy is named by the URL's file name, in a folder named after the cache.
            Assert.True(File.Exists(Path.Combine(MenuManager.Instance.PersistentDataPath, "ProfileImages", "ad2.png")));

            // asked again, the evicted image comes from its disc copy: the server saw one request each
            ImageAsset again = MenuManager.Instance.caches.GetAsset("ProfileImages", Host + "/assets/ads/ad1.png");
            Until(() => again.assetStatus == AssetStatus.COMPLETE);
            // A single server hit for ad1 shows the second load came from disc.
            Assert.Equal(1, Hits("ad1"));
            Assert.NotNull(again.GetImage());
            // back in the eviction order: now the oldest (ad2) goes out
            Assert.Equal(new[] { AssetStatus.COMPLETE, AssetStatus.UNFETCHED, AssetStatus.COMPLETE }, a.Select(x => x.assetStatus));
        }

        [Fact]
        public void ValtelorIOFetchesSavesAndLoadsAssetsAndLevelData()
        {
            store.Put("assets", JObject.FromObject(new { path = "text/hello.txt", text = "hello" }));
            StartScene();
            var text = new StringAsset(Host + "/assets/text/hello.txt");
            // Fetched into the Texts folder with a txt extension; the assertion reads the saved
            // file back.
            ValtelorIO.FetchAsset(text, false, "Texts", "txt");
            Until(() => text.assetStatus == AssetStatus.COMPLETE);
            Assert.Equal("hello", File.ReadAllText(Path.Combine(MenuManager.Instance.PersistentDataPath, "Texts", "hello.txt")));
            ValtelorIO.SaveGameLevelData(77, "{\"type\":\"CLICK\"}");
            // Level data round-trips by id; an id never saved loads as "".
            Assert.Equal("{\"type\":\"CLICK\"}", ValtelorIO.LoadGameLevelData(77));
            Assert.Equal("", ValtelorIO.LoadGameLevelData(78));
        }
    }
}
