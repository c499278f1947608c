// The menus scene's ad objects (part of "EntryScene", called from MenusScene.Build): the ad manager's global-config
// ids (the ad plan the server keeps under them), the two ad services with the layouts the game carries, the store
// object they listen to for the remove-ads purchase, the named image caches, the banner cycler in the main menu's ad
// slot with its ad and challenge renderers (and the cycler prefab AdBuilder copies), and the interstitial dialog with
// its notifier under the DialogManager.
using System.Collections.Generic;
using UnityEngine;
using Valtelor;

public static class AdObjects
{
    // The global-config ids the scene's ValtelorAdManager holds (the server keeps each setting under its id).
    public const int Keywords = 50, AdMobBanner = 51, AdMobInterstitial = 52, ChartboostInterstitial = 53,
        ChartboostVideo = 54, InMobi = 55, Banner = 56, Interstitial = 57, Leaderboard = 58, Skyscraper = 59, Video = 60;

    public static readonly string[] CacheNames = { "AdImages", "AdImages2x", "AdImagesBanner", "AdImages2xBanner",
        "AdImagesLeaderboard", "AdImages2xLeaderboard", "AdImagesSkyscraper", "AdImages2xSkyscraper",
        "AdImagesInterstitial", "AdImages2xInterstitial", "ProfileImages", "Valtelor/Configuration/Images" };

    public static void Add(GameObject adManager, MenuManager menus, GameObject dialogManager, GameObject mainMenu)
    {
        ValtelorAdManager manager = adManager.GetComponent<ValtelorAdManager>();
        manager.AdMobDefaultKeywordsGlobalConfigId = Keywords;
        manager.AdMobAndroidBannerGlobalConfigId = AdMobBanner;
        manager.AdMobAndroidInterstitialGlobalConfigId = AdMobInterstitial;
        manager.ChartboostInterstitialGlobalConfigId = ChartboostInterstitial;
        manager.ChartboostVideoGlobalConfigId = ChartboostVideo;
        manager.InMobiAndroidGlobalConfigId = InMobi;
        manager.AndroidBannerGlobalConfigId = Banner;
        manager.AndroidInterstitialGlobalConfigId = Interstitial;
        manager.AndroidLeaderboardGlobalConfigId = Leaderboard;
        manager.AndroidSkyscraperGlobalConfigId = Skyscraper;
        manager.AndroidVideoGlobalConfigId = Video;
        manager.hideAdsOnSceneChange = true;
        GameObject prefab = EngineHost.MakeAsset(new GameObject("AdCycler"));
        prefab.AddComponent<AdRenderScript>();
        manager.adCyclerGameObject = prefab.AddComponent<AdCycler>();

        GameObject store = new GameObject("IAPSingleton");
        store.SetActive(false);
        store.AddComponent<IAPSingleton>().purchaseScript = store.AddComponent<InAppPurchaseScript>();

        GameObject services = new GameObject("AdServices");
        services.SetActive(false);
        ValtelorAdService valtelor = services.AddComponent<ValtelorAdService>();
        foreach (AdLayoutType type in new[] { AdLayoutType.click_banner, AdLayoutType.click_full })
            valtelor.supportedAds.Add(new AdContainer { type = type });
        services.AddComponent<AdMobService>();

        foreach (string name in CacheNames)
            menus.caches.caches.Add(new ImageCache { cacheName = name, defaultImage = new Texture2D(1, 1),
                SaveAssetsToDisc = name == "ProfileImages" || name.StartsWith("Valtelor/") });

        // the main menu's ad slot: a banner at the bottom, any network the ad plan names, a new ad every 5 s; the
        // player's open challenges take every other turn (missionToAdRatio: the share of ads, in %)
        GameObject slot = new GameObject("AdSlot");
        slot.transform.parent = mainMenu.transform;
        slot.AddComponent<AdRenderScript>();
        slot.AddComponent<DoodleMissionRendererScript>();
        AdCycler cycler = slot.AddComponent<AdCycler>();
        cycler.cycleAtStartup = true;
        cycler.adCycleRefresh = 5f;
        cycler.allowMissions = true;
        cycler.missionToAdRatio = 50f;

        // the interstitial dialog (IMGUI, tag "Dialog") with its full-screen cycler, and the notifier that opens it
        GameObject dialog = new GameObject("InterstitialAdDialog");
        dialog.tag = "Dialog";
        dialog.transform.parent = dialogManager.transform;
        InterstitialAdDialog interstitial = dialog.AddComponent<InterstitialAdDialog>();
        interstitial.overlayRect = new ARRect { rect = new Rect(0, 0, 800, 480) };
        interstitial.adRect = new ARRect { rect = new Rect(0, 0, 640, 400) };
        interstitial.cancelRect = new ARRect { rect = new Rect(0, 0, 40, 40), screenPosition = new Vector2(0.95f, 0.08f) };
        interstitial.cancelTexture = new Texture2D(1, 1);
        interstitial.cancelButtonDelay = 2f;
        GameObject full = new GameObject("InterstitialAdCycler");
        full.transform.parent = dialog.transform;
        interstitial.adCycler = full.AddComponent<AdCycler>();
        interstitial.adCycler.adType = AdLayoutType.click_full;
        interstitial.adCycler.renderSelf = false;
        dialogManager.AddComponent<InterstitialNotifier>();

        store.SetActive(true);
        services.SetActive(true);
    }
}
