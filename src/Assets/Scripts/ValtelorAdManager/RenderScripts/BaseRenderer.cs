/*
 * Serves as a serializable base for ad renderers, turning a layout type, an alignment and a screen
 * position into a GUI Rect. CalcRect picks a fixed size for each layout. AlignRect offsets the
 * rect so the chosen corner, edge or centre sits at the origin. MoveRect then shifts it to the
 * position, either as a fraction of the screen or in pixels. Render() passes that rect to
 * Render(Rect), which subclasses override to draw.
 */
using System;

namespace Valtelor
{
using UnityEngine;
    
    [Serializable]
    public abstract class BaseRenderer : IServiceRenderer {
        // default values used to render according to the real ad services
        public AdLayoutType LayoutType;
        
        /// <summary>
        /// Chooses which point of the ad rect is placed at ScreenPosition; AlignRect turns it into
        /// negative offsets.
        /// </summary>
        public ARAlignment Alignment;
        // x (0-1) is % of width from from left of the screen. absolute if percentage is false.
        public Vector2 ScreenPosition;
        //used only for posiiton type (if you want an absolute screenposition measurement)
        public bool screenPositionIsPercentage = true;
        
        
        /// <summary>
        /// The shorter overloads fill in this instance's layout and position. The three-argument
        /// form always treats the position as a fraction of the screen.
        /// </summary>
        protected Rect CalcRect () {
            return CalcRect(LayoutType);
        }
        
        protected Rect CalcRect (AdLayoutType layoutType) {
            return CalcRect(layoutType, ScreenPosition);
        }

        protected Rect CalcRect (AdLayoutType layoutType, Vector2 screenPosition) {
            return CalcRect(layoutType, screenPosition, true);
        }
        
        /// <summary>
        /// A layout type not listed keeps a 0 by 0 size but is still aligned and moved.
        /// </summary>
        protected virtual Rect CalcRect (AdLayoutType layoutType, Vector2 screenPosition, bool positionIsPercentage) {
            float width = 0;
            float height = 0;

            switch (layoutType) {
                case AdLayoutType.click_full:
                    width = 300;
                    height = 250;
                    break;
                
                case AdLayoutType.click_banner:
                    width = 320;
                    height = 50;
                    break;
                
                case AdLayoutType.click_leaderboard:
                    width = 728;
                    height = 90;
                    break;
                
                case AdLayoutType.click_skyscraper:
                    width = 120;
                    height = 600;
                    
                    // to prevent negative side scaling.. which is what happens if i do a <4
                    if (Screen.height < height) {
                        // A skyscraper taller than the screen is scaled down uniformly: on a
                        // 480-pixel-high screen the ratio is 0.8, giving 96 by 480.
                        float aspectRatio = (float) Screen.height / height;
                        
                        width = aspectRatio * width;
                        height = aspectRatio * height;
                    }
                    
                    break;
            }
            
            Rect rect = AlignRect(width, height, Alignment);
            return MoveRect(rect, screenPosition, positionIsPercentage);
        }
        
        /// <summary>
        /// Offsets x and y so that the point named by alignment lands on the origin; for example,
        /// BOTTOM_CENTER on a 320 by 50 banner gives (-160, -50). Any value not listed keeps (0,
        /// 0), the same as TOP_LEFT.
        /// </summary>
        public Rect AlignRect(float width, float height, ARAlignment alignment) {
            Rect rect = new Rect(0, 0, width, height);
            
            switch (alignment) {
                case ARAlignment.TOP_LEFT:
                    rect.x = 0;
                    rect.y = 0;
                    break;
                
                case ARAlignment.TOP_CENTER:
                    rect.x = -width/2;
                    rect.y = 0;
                    break;
                
                case ARAlignment.TOP_RIGHT:
                    rect.x = -width;
                    rect.y = 0;
                    break;
                
                case ARAlignment.BOTTOM_CENTER:
                    rect.x = -width/2;
                    rect.y = -height;
                    break;
                
                case ARAlignment.BOTTOM_LEFT:
                    rect.x = 0;
                    rect.y = -height;
                    break;
                
                case ARAlignment.BOTTOM_RIGHT:
                    rect.x = -width;
                    rect.y = -height;
                    break;
                    
                case ARAlignment.MIDDLE_CENTER:
                    rect.x = -width/2;
                    rect.y = -height/2;
                    break;
                
                case ARAlignment.MIDDLE_LEFT:
                    rect.x = 0;
                    rect.y = -height/2;
                    break;
                
                case ARAlignment.MIDDLE_RIGHT:
                    rect.x = -width;
                    rect.y = -height/2;
                    break;
            }
            
            return rect;
        }
        
        /// <summary>
        /// Works on a copy and returns it. With a fractional position of (0.5, 1) on an 800 by 600
        /// screen, that bottom-centred banner moves to (240, 550) and sits centred on the bottom
        /// edge.
        /// </summary>
        public Rect MoveRect(Rect rect, Vector2 screenPosition, bool positionIsPercentage) {
            Rect ret = new Rect(rect);
            
            if (positionIsPercentage) {
                ret.x += screenPosition.x * Screen.width;
                ret.y += screenPosition.y * Screen.height;
            } else {
                ret.x += screenPosition.x;
                ret.y += screenPosition.y;
            }
            
            return ret;
        }
        
        /// <summary>
        /// These return the aligned size at the origin with no screen offset, still using this
        /// instance's Alignment.
        /// </summary>
        public Rect RectBanner { get { return CalcRect(AdLayoutType.click_banner, Vector2.zero); } }
        public Rect RectLeaderboard { get { return CalcRect(AdLayoutType.click_leaderboard, Vector2.zero); } }
        public Rect RectFull { get { return CalcRect(AdLayoutType.click_full, Vector2.zero); } }
        public Rect RectSkyscrapper { get { return CalcRect(AdLayoutType.click_skyscraper, Vector2.zero); } }
        
        /// <summary>
        /// Uses the instance's own LayoutType, Alignment and ScreenPosition, so the fields must be
        /// set before drawing.
        /// </summary>
        public virtual void Render () {
            Render(CalcRect());
        }
        
        /// <summary>
        /// Empty by default; subclasses such as AdRenderer do their drawing here.
        /// </summary>
        public virtual void Render (Rect rect) {
        }
    }
}
#pragma warning restore 219, 168
