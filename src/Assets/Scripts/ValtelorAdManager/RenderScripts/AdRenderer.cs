/*
 * Draws Ad's image into a given rect using the shared MenuManager caches and makes the rect a
 * preview button. It prefers the griply URL for the small image. On screens at least 1024 pixels
 * wide it switches to the icon image from the 2x cache once that asset is complete.
 */
using System;

using Valtelor;
using Valtelor.Services.Responses.Common;

namespace Valtelor
{
using UnityEngine;
    
    [Serializable]
    public class AdRenderer : BaseRenderer {
        public GUIStyle adBorderStyle;
        public AdWrapper Ad { get; set; }
        
        public override void Render(Rect rect)
        {
            if (Ad == null) { return; }
            
            ImageAsset smallAdImage = null, bigAdImage = null;
            
            string url = Ad.image.fullURL;
            if (!string.IsNullOrEmpty(Ad.image.griplyURL)) {
                url = Ad.image.griplyURL;
            }
            smallAdImage = MenuManager.Instance.caches.GetAsset("AdImages", url);
            
            Texture2D tex = smallAdImage.GetImage();

            string url2 = Ad.icon.fullURL;
            
            if (!string.IsNullOrEmpty(url2)) {
                // This is a 2x device and griply is available
                if (Screen.width >= 1024) {
                    if (!string.IsNullOrEmpty(Ad.icon.griplyURL)) {
                        url2 = Ad.icon.griplyURL;
                    }
                    
                    bigAdImage = MenuManager.Instance.caches.GetAsset("AdImages2x", url2);
            
                    // if the big ad image is available - use it.
                    if (bigAdImage.assetStatus == AssetStatus.COMPLETE) {
                        tex = bigAdImage.GetImage();
                    }
                }
            }
            
            // When no texture is ready yet, only the button is drawn, so the area can still be
            // clicked.
            if (tex != null)
            {
                GUI.DrawTexture(rect, tex, ScaleMode.ScaleToFit);
            }
            
            if (GUI.Button(rect, string.Empty, adBorderStyle))
            {
                ValtelorAdManager.Instance.PreviewAd(Ad);
            }
        }
    }
}
#pragma warning restore 219, 168
