/*
 * Renders an AdWrapper by wiring its events to this script and passing it to ValtelorAdManager to
 * show. Drawing happens in the onAdLoaded handler, which draws the ad image and, on screens at
 * least 1024 wide, switches to a larger icon image once that fetch is complete. The handler also
 * turns the ad area into a button that previews the ad. DiscardAdImages releases both cached
 * images.
 */
using Valtelor;
using Valtelor.Services.Responses.Common;

using UnityEngine;

public class AdRenderScript : BaseRendererScript<AdWrapper> {
    public GUIStyle adBorderStyle;
    private ImageAsset lowRes;
    private ImageAsset hiRes;
    
    public override bool Render(Valtelor.AdWrapper objectToRender, AdLayoutType layout, AdServices adService, Rect rect) {
        AdWrapper tmp = objectToRender;
        
        tmp.clearSystemActions();
        // The rect is stored on the wrapper, so the load handler draws into ad.adArea rather than
        // a value kept in this script.
        tmp.adArea = rect;

        tmp.onAdLoaded += adLoadedRect;
        tmp.onAdFailedToLoad += adFailedToLoad;
        tmp.onAdDismissed += adDismissed;
        
        tmp.onAdClosing += adClosing;
        tmp.onAdClosed += adClosed;
        
        tmp.onAdClicked += adClicked;
        tmp.onAdLeftApplication += adLeftApplication;
        
        tmp.onAdShown += adShown;
        tmp.onAdCached += adCached;
        
        
        // A negative depth draws this GUI in front of GUI drawn with a higher depth.
        GUI.depth = -4;
        
        
        
        ValtelorAdManager.Instance.ShowAd(tmp);
        
        return true;
    }

    void SetLowResImage(ImageAsset asset) {
        lowRes = asset;
    }
    
    void SetHiResImage(ImageAsset asset) {
        hiRes = asset;
    }
    
    /// <summary>
    /// Fetches the larger image only while hiRes is null, so there is at most one fetch per ad.
    /// Nothing is fetched when the icon URL is empty or the screen is under 1024 pixels wide.
    /// </summary>
    void GenerateHiResImage() {
        if (hiRes == null) {
            string url = objectToRender.icon.fullURL;
            
            if (!string.IsNullOrEmpty(url)) {
                // This is a 2x device and griply is available
                if (Screen.width >= 1024) {
                    if (!string.IsNullOrEmpty(objectToRender.icon.griplyURL)) {
                        url = objectToRender.icon.griplyURL;
                    }

                    hiRes = new ImageAsset(url);
                    ValtelorIO.FetchAsset(hiRes,  false, string.Empty, string.Empty);
                }
            }
        }
    }
    
    public void DiscardAdImages() {
        if (lowRes != null) {
            lowRes.ClearData(true);
        }
        
        lowRes = null;
        
        if (hiRes != null) {
            hiRes.ClearData(true);
        }
        
        hiRes = null;
    }
    
    void adCached (AdWrapper ad) {
    }
    
    void adClicked (AdWrapper ad) {
    }
    
    void adClosing (AdWrapper ad) {
    }
    
    void adClosed (AdWrapper ad) {
    }
    
    void adDismissed (AdWrapper ad) {
    }
    
    void adFailedToLoad (AdWrapper ad) {        
    }
    
    void adLeftApplication (AdWrapper ad) {
    }
    
    void adLoaded (AdWrapper ad) {
    }
    
    void adLoadedRect (AdWrapper ad) {

        if (lowRes != ad.adImage) { hiRes = null; }   // another ad: its own large image
        lowRes = ad.adImage;
        if (lowRes == null) { return; }
        
        Texture2D tex = lowRes.GetImage();
        GenerateHiResImage();
        
        Matrix4x4 _tempGUI;
        _tempGUI = GUI.matrix;
        // The matrix is reset so adArea is taken in screen pixels, and it is restored at the end
        // so later GUI code keeps its own scaling.
        GUI.matrix = Matrix4x4.identity;
        
        if (hiRes != null) {
            // The low-resolution texture stays in use until the larger asset reports COMPLETE.
            if (hiRes.assetStatus == AssetStatus.COMPLETE) {
                tex = hiRes.GetImage();
            }
        }
        
        if (tex != null)
	    {
            GUI.DrawTexture(ad.adArea, tex, ScaleMode.ScaleToFit);
        }
        
        // The button is drawn over the texture with the border style, so clicks anywhere in the ad
        // area open the preview.
        if (GUI.Button(ad.adArea, string.Empty, adBorderStyle))
        {
    	    ValtelorAdManager.Instance.PreviewAd(objectToRender);
        }
        
        GUI.matrix = _tempGUI;
    }
    
    void adShown (AdWrapper ad) {
    }
}
