// Stand-in for the Google Mobile Ads Unity plug-in (2.x API, namespace GoogleMobileAds.Api). There is no ad account:
// every LoadAd ends on the next frame in the AdFailedToLoad event ("No fill: no ad account"); nothing is ever
// loaded or shown, and a destroyed ad raises nothing more.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }
    public enum Gender { Unknown, Male, Female }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }
            public Builder AddKeyword(string keyword) { return this; }
            public Builder SetGender(Gender gender) { return this; }
            public Builder SetBirthday(DateTime birthday) { return this; }
            public Builder TagForChildDirectedTreatment(bool tag) { return this; }
            public Builder AddExtra(string key, string value) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    // What banners and interstitials share: the events and the failing load.
    public abstract class AdBase
    {
        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
        public event EventHandler<EventArgs> AdOpened;
        public event EventHandler<EventArgs> AdClosing;
        public event EventHandler<EventArgs> AdClosed;
        public event EventHandler<EventArgs> AdLeftApplication;

        bool destroyed;

        public void LoadAd(AdRequest request)
        {
            PluginRunner.Later(() =>
            {
                if (destroyed || AdFailedToLoad == null) return;
                AdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill: no ad account" });
            });
        }

        public void Destroy() { destroyed = true; }
    }

    public class BannerView : AdBase
    {
        public BannerView(string adUnitId, AdSize size, AdPosition position) { }
        public void Show() { }
        public void Hide() { }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) { }
        public bool IsLoaded() { return false; }      // nothing is ever loaded without an ad account
        public void Show() { Debug.Log("InterstitialAd: nothing loaded to show"); }
    }
}
