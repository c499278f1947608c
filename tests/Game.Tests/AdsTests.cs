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
        static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAIAAAB7QOjdAAAAEElEQVR4nGP4z8DAwMDAAAAHAgEAFpZ5sgAAAABJRU5ErkJggg==");
        public override void Dispose() { GoogleIAB.TestPurchaseHandler = null; base.Dispose(); backend.Stop(); }

        void Plan(string banner, string full = "VALTELOR")
        {
            store.Put("globalConfigs", JObject.FromObject(new { globalConfigId = AdObjects.AdMobBanner, setting = "ca-app-pub-test/1" }));
            store.Put("globalConfigs", JObject.FromObject(new { globalConfigId = AdObjects.Keywords, setting = "game,strategy" }));
            store.Put("globalConfigs", JObject.FromObject(new { globalConfigId = AdObjects.Banner, setting = banner }));
            store.Put("globalConfigs", JObject.FromObject(new { globalConfigId = AdObjects.Interstitial, setting = full }));
        }

        void Ad(int n, string layout = "click_banner", string info = "")
        {
            store.Put("assets", JObject.FromObject(new { path = "ads/ad" + n + ".png", base64 = Convert.ToBase64String(Png) }));
            store.Put("ads", JObject.Parse("{title:'Ad " + n + "', games:[{packs:[{levels:[{gameDataSuffix:'" + layout + "', image:{fullURL:'"
                + Host + "/assets/ads/ad" + n + ".png'}, icon:{fullURL:''}, gameData:" + Newtonsoft.Json.JsonConvert.ToString(
                Newtonsoft.Json.JsonConvert.SerializeObject(new { type = "CLICK", action = Host + "/click/ad" + n, info = info, points = 5 })) + "}]}]}]}"));
        }

        long Hits(int n) { lock (store.Lock) return (long?)store.Find("assets", "path", "ads/ad" + n + ".png")["hits"] ?? 0; }

        void StartScene()
        {
            EngineHost.LoadScene(Scenes.First);
            Frames(2);
        }

        static AdCycler Slot { get { return GameObject.Find("AdSlot").GetComponent<AdCycler>(); } }

        [Fact]
        public void MainMenuLoadsTheAdPlanAndStartsBothServices()
        {
            Plan("ADMOB,VALTELOR");
            StartScene();
            Until(() => ValtelorAdService.Instance.isEnabled && AdMobService.Instance.isEnabled);
            ValtelorAdManager m = ValtelorAdManager.Instance;
            Assert.Equal(new[] { AdServices.ADMOB, AdServices.VALTELOR }, m.CurrentAdServices(AdLayoutType.click_banner));
            Assert.Equal(new[] { AdServices.VALTELOR }, m.CurrentAdServices(AdLayoutType.click_full));
            Assert.Equal("ca-app-pub-test/1", AdMobService.Instance.androidBannerAdUnitId);
            Assert.Equal(new[] { "game", "strategy" }, AdMobService.Instance.defaultKeywords);
        }

        [Fact]
        public void BannerFallsBackFromAdMobAndCyclesTheTwoAdsEachImageDownloadedOnce()
        {
            Plan("ADMOB,VALTELOR");
            Ad(1); Ad(2);
            StartScene();
            var shown = new List<string>();
            var output = new StringWriter(); TextWriter old = Console.Out; Console.SetOut(output);
            try {
            for (int i = 0; i < 1200 && shown.Count(s => s != "ADMOB") < 4; i++)
            {
                EngineHost.Frame(); Thread.Sleep(2);
                AdWrapper ad = Slot.currentAd;
                string now = ad == null ? null : ad.adService == AdServices.ADMOB ? "ADMOB" : "ad" + ad.levelId;
                if (now != null && (shown.Count == 0 || shown.Last() != now)) shown.Add(now);
            }
            } finally { Console.SetOut(old); }
            // AdMob (no fill) gives way to a Valtelor ad each turn; both Valtelor ads come up, each image fetched once
            Assert.Contains("AdMobService: HandleFailedToReceiveAd event received with message: No fill", output.ToString());
            Assert.Contains("AdCycler: ADMOB ad failed to load, trying the next service", output.ToString());
            Assert.Equal(new[] { "ad1", "ad2" }, shown.Where(s => s != "ADMOB").Distinct().OrderBy(s => s));
            Assert.True(Slot.currentAd.adImage.actualImage != null);
            Assert.Equal(1, Hits(1));
            Assert.Equal(1, Hits(2));
        }

        [Fact]
        public void NextServiceRotatesAndSkipsANetworkWithNothingReady()
        {
            StartScene();
            ValtelorAdManager m = ValtelorAdManager.Instance;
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
            Until(() => Slot.currentMission != null && Slot.currentAd == null);
            Assert.Equal(mission, Slot.currentMission.Mission.missionId);
            Until(() => Slot.currentAd != null && Slot.currentMission == null);   // then an ad, in turn
            Until(() => Slot.currentMission != null);
            EngineHost.Tap(new Vector2(640, 40));   // on the banner at the bottom of the screen
            Frames(3);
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
            try { ValtelorAdManager.Instance.PreviewAd(ad); Frames(1); } finally { Console.SetOut(old); }
            Assert.Contains("OpenURL: " + Host + "/click/ad1?deviceId=", output.ToString());
            Until(() => { lock (store.Lock) return store.Get("scores").Count == 1; });
            lock (store.Lock) { JObject s = store.Get("scores")[0]; Assert.Equal(ad.levelId, (int)s["gameLevelId"]); Assert.Equal(5, (int)s["points"]); }
        }

        [Fact]
        public void AdWithInfoScoresOnlyWhenLearnMoreIsPressed()
        {
            Plan("VALTELOR");
            Ad(1, "click_banner", Host + "/info/ad1");
            StartScene();
            Until(() => Slot.currentAd != null && Slot.currentAd.adData != null);
            ValtelorAdManager.Instance.PreviewAd(Slot.currentAd);
            Frames(5);
            MultibuttonDialog dialog = GameObject.Find("MultibuttonDialog").GetComponent<MultibuttonDialog>();
            Assert.True(dialog.isActive());
            lock (store.Lock) Assert.Empty(store.Get("scores"));
        }

        [Fact]
        public void RemoveAdsUnpaidLeavesBothServicesRunningAndPaidWithAReceiptStopsThem()
        {
            Plan("ADMOB,VALTELOR");
            lock (store.Lock)
            {
                store.Put("accounts", JObject.Parse("{name:'bea', email:'bea@example.com', password:'pw'}"));
                store.Put("purchaseItems", JObject.Parse("{name:'No ads', purchaseCode:'disable_ads_android', purchaseType:'GOOGLE', price:'1.99'}"));
            }
            StartScene();
            new GameObject("LogIn").AddComponent<LogInHandler>().onLogInClicked("bea@example.com", "pw");
            Until(() => MenuManager.Instance.LoginStatus && ValtelorAdService.Instance.isEnabled && AdMobService.Instance.isEnabled);
            InAppPurchaseScript shop = IAPSingleton.Instance.purchaseScript;
            shop.Init(false, false);
            Until(() => !shop.FetchingProducts);
            PurchaseItemData noAds = Assert.Single(shop.products);
            shop.PurchaseProduct(noAds);   // the store answers unpaid
            Frames(5);
            Assert.Equal(0, PlayerPrefs.GetInt("AdsDisabled", 0));
            Assert.True(ValtelorAdService.Instance.isEnabled && AdMobService.Instance.isEnabled);

            // the store pays, and its side registers the receipt with the server
            GoogleIAB.TestPurchaseHandler = sku => new GooglePurchase { productId = sku, purchaseToken = "token-1", originalJson = "{}" };
            using (var http = new System.Net.Http.HttpClient())
                http.PostAsync(Host + "/_state/receipts", new System.Net.Http.StringContent(
                    "{receiptToken:'token-1', purchaseCode:'disable_ads_android', purchaseProvider:'GOOGLE'}")).Result.EnsureSuccessStatusCode();
            shop.PurchaseProduct(noAds);
            Until(() => PlayerPrefs.GetInt("AdsDisabled", 0) == 1);
            Frames(2);
            Assert.False(ValtelorAdService.Instance.isEnabled || AdMobService.Instance.isEnabled);
            ValtelorAdManager.Instance.StartServices();
            Assert.False(ValtelorAdService.Instance.isEnabled || AdMobService.Instance.isEnabled);
        }

        [Fact]
        public void WinnerDialogOpensTheInterstitialWhichClosesWhenItsAdIsClicked()
        {
            Plan("VALTELOR", "VALTELOR");
            Ad(3, "click_full");
            StartScene();
            Until(() => ValtelorAdManager.Instance.AdsAvailableFor(AdLayoutType.click_full));
            MessengerService.Instance.PostMessage("Winner Dialog");   // as DialogManager.ShowWinnerDialog posts it
            Frames(2);
            InterstitialAdDialog dialog = GameObject.Find("InterstitialAdDialog").GetComponent<InterstitialAdDialog>();
            Assert.True(dialog.isActive());
            Until(() => dialog.adCycler.CurrentAd != null);
            Assert.Equal(AdLayoutType.click_full, dialog.adCycler.CurrentAd.adType);
            ValtelorAdManager.Instance.PreviewAd(dialog.adCycler.CurrentAd);
            Frames(2);
            Assert.False(dialog.isActive());
        }

        [Fact]
        public void ImageCacheEvictsOldestFirstAndReadsItsDiscCopy()
        {
            for (int n = 1; n <= 3; n++) store.Put("assets", JObject.FromObject(new { path = "ads/ad" + n + ".png", base64 = Convert.ToBase64String(Png) }));
            StartScene();
            ImageCache cache = MenuManager.Instance.caches.getCache("ProfileImages");
            cache.maxCacheCount = 2;
            var a = new List<ImageAsset>();
            for (int n = 1; n <= 3; n++)
            {
                a.Add(MenuManager.Instance.caches.GetAsset("ProfileImages", Host + "/assets/ads/ad" + n + ".png"));
                Until(() => a.Last().assetStatus == AssetStatus.COMPLETE);
            }
            // the first one in went out; the other two stay
            Assert.Equal(new[] { AssetStatus.UNFETCHED, AssetStatus.COMPLETE, AssetStatus.COMPLETE }, a.Select(x => x.assetStatus));
            Assert.Null(a[0].actualImage);
            Assert.True(File.Exists(Path.Combine(MenuManager.Instance.PersistentDataPath, "ProfileImages", "ad2.png")));

            // asked again, the evicted image comes from its disc copy: the server saw one request each
            ImageAsset again = MenuManager.Instance.caches.GetAsset("ProfileImages", Host + "/assets/ads/ad1.png");
            Until(() => again.assetStatus == AssetStatus.COMPLETE);
            Assert.Equal(1, Hits(1));
            Assert.NotNull(again.GetImage());
        }

        [Fact]
        public void ValtelorIOFetchesSavesAndLoadsAssetsAndLevelData()
        {
            store.Put("assets", JObject.FromObject(new { path = "text/hello.txt", text = "hello" }));
            StartScene();
            var text = new StringAsset(Host + "/assets/text/hello.txt");
            ValtelorIO.FetchAsset(text, false, "Texts", "txt");
            Until(() => text.assetStatus == AssetStatus.COMPLETE);
            Assert.Equal("hello", File.ReadAllText(Path.Combine(MenuManager.Instance.PersistentDataPath, "Texts", "hello.txt")));
            ValtelorIO.SaveGameLevelData(77, "{\"type\":\"CLICK\"}");
            Assert.Equal("{\"type\":\"CLICK\"}", ValtelorIO.LoadGameLevelData(77));
            Assert.Equal("", ValtelorIO.LoadGameLevelData(78));
        }
    }
}
