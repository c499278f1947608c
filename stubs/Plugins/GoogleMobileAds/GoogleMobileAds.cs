// Stand-in for the Google Mobile Ads Unity plug-in (2.x API, namespace GoogleMobileAds.Api). There is no ad account:
// every LoadAd ends on the next frame in the AdFailedToLoad event ("No fill: no ad account"); nothing is ever
// loaded or shown, and Show/Hide/Destroy only change local state.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }
    public enum Gender { Unknown, Male, Female }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public int Width, Height;
        public AdSize(int width, int height) { Width = width; Height = height; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdRequest
    {
        public List<string> TestDevices = new List<string>();
        public List<string> Keywords = new List<string>();
        public Dictionary<string, string> Extras = new Dictionary<string, string>();
        public Gender? Gender;
        public DateTime? Birthday;
        public bool? TagForChildDirectedTreatment;

        public class Builder
        {
            readonly AdRequest request = new AdRequest();
            public Builder AddTestDevice(string deviceId) { request.TestDevices.Add(deviceId); return this; }
            public Builder AddKeyword(string keyword) { request.Keywords.Add(keyword); return this; }
            public Builder SetGender(Gender gender) { request.Gender = gender; return this; }
            public Builder SetBirthday(DateTime birthday) { request.Birthday = birthday; return this; }
            public Builder TagForChildDirectedTreatment(bool tag) { request.TagForChildDirectedTreatment = tag; return this; }
            public Builder AddExtra(string key, string value) { request.Extras[key] = value; return this; }
            public AdRequest Build() { return request; }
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

        public readonly string AdUnitId;
        protected bool destroyed;
        protected AdBase(string adUnitId) { AdUnitId = adUnitId; }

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
        public readonly AdSize Size;
        public readonly AdPosition Position;
        public bool Visible { get; private set; }
        public BannerView(string adUnitId, AdSize size, AdPosition position) : base(adUnitId) { Size = size; Position = position; }
        public void Show() { Visible = !destroyed; }
        public void Hide() { Visible = false; }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) : base(adUnitId) { }
        public bool IsLoaded() { return false; }      // nothing is ever loaded without an ad account
        public void Show() { Debug.Log("InterstitialAd: nothing loaded to show"); }
    }
}
