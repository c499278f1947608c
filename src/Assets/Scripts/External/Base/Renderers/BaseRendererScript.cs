using System;
using UnityEngine;

using Valtelor;

/// <summary>
/// This is the parent of all rendering scripts that conform to BaseRendererInterface's Render method.
/// This will return false when it's inappropriate to render.
/// 
/// This class contains the shared code for common rendering functions, such as checking its message parameters (which conforms to a scheme) 
/// and determining the proper rectangle for rendering.
/// 
/// When you are constructing a rendering region, you need to keep the region in mind and scale for the region you
/// are rendering in. 
/// </summary>
/// <typeparam name="T">The type of the wrapper to render</typeparam>
public abstract class BaseRendererScript<T> : MonoBehaviour where T : BaseWrapper
{
    /// <summary>
    /// Keys under which RenderWrapper looks up each value in the MessageParams it receives.
    /// </summary>
    public const string RenderObjectName = "ObjectToRender";
    public const string PositionName = "ScreenPosition";
    public const string ScaleName = "Scale";
    public const string LayoutTypeName = "LayoutType";
    public const string AlignmentName = "Alignment";
    public const string AdServiceName = "AdService";
    public const string RectName = "Rect";

    /// <summary>
    /// The object to render
    /// </summary>
    protected T objectToRender { get; set; }

    public abstract bool Render(T objectToRender, AdLayoutType layout, AdServices adService, Rect rect);

    /// <summary>
    /// The renderer object that has the injected message parameters, scheme shown below:
    /// 
    /// objectToRender:    (required, type T)
    /// layout:            (required, type AdLayoutType)
    /// adService:         (optional, type AdServices)  -- defaults to VALTELOR
    /// screenPosition:    (required if rect is not specified, type Vector2)
    /// alignment:         (required if rect is not specified, type ARAlignment)
    /// rect:              (optional, type Rect) -- If this parameter is specified, screenPosition and alignment parameters will be ignored.
    /// scale:             (optional, type float)
    /// 
    /// </summary>
    /// <param name="message">The message parameter for rendering this renderer</param>
    public bool RenderWrapper(MessageParams message)
    {
        #region Get All Parameters, perform validation

        // Verify if this is an object type we're expecting
        if (!message.HasParameter<T>(RenderObjectName))
        {
            // A render object that is present but not of type T fails without a log entry; only a
            // missing one is logged.
            if (!message.HasParameter(RenderObjectName))
            {
                Debug.LogError(String.Format("Parameters to {0} named {1} does not contain {2}. This parameter is required to render.", this.GetType().Name, gameObject.name, RenderObjectName));
            }
            return false;
        }

        // Stored before the remaining checks, so a later validation failure still leaves this
        // message's object in the property.
        objectToRender = message.GetParameter<T>(RenderObjectName);


        // Verify a valid layout type was specified. This is what determines location and size of the rendered object.
        if (!message.HasParameter<AdLayoutType>(LayoutTypeName))
        {
            if (!message.HasParameter(LayoutTypeName))
            {
                Debug.LogError(String.Format("Parameters to {0} named {1} does not contain {2}. This parameter is required to render.", this.GetType().Name, gameObject.name, LayoutTypeName));
            }
            else
            {
                Debug.LogError(String.Format("Parameter named {2} is not of type 'AdLayoutType'. This parameter is required to render.", this.GetType().Name, gameObject.name, LayoutTypeName));
            }
            return false;
        }

        AdLayoutType layoutType = message.GetParameter<AdLayoutType>(LayoutTypeName);

        // Verify if 'scale' is provided, it uses a correct value.
        // We know that a scale is valid if it is not negative.
        float scale = message.GetParameter<float>(ScaleName);
        // Any scale that is not positive falls back to 1, so the computed rect never collapses to
        // zero size or flips.
        if (Extensions.IsNull<float>(scale) || scale <= 0)
        {
            scale = 1f;
        }

        #endregion
        #region Determine the Rect of where to render the item

        Rect rect = new Rect();

        // Check if the Rect was parameterised 
        if (message.HasParameter<Rect>(RectName))
        {
            // A supplied Rect is used as is: position, alignment and scale are all ignored in this
            // case.
            rect = message.GetParameter<Rect>(RectName);
        }
        // If the rect parameter was provided, but not of the correct type, report the error
        else if (message.HasParameter(RectName)) 
        { 
            Debug.LogError(String.Format("The parameter ({0}) is not of type 'Rect'. Rendering will be bypassed.", RectName));
            return false;
        }
        else // If there was no Rect parameter provided, continue processing and check for provided positioning 
        {
            // Verify that the parameter exists and an easy to use screen position for the rendered object
            if (!message.HasParameter<Vector2>(PositionName))
            {
                // Reached only when neither a Rect nor a position was given at all.
                if (!message.HasParameter(PositionName))
                {
                    Debug.LogError(String.Format("The parameter ({0}) was not of provided AND the parameter ({1}) was not provided. Please provide one of these parameters.", PositionName, RectName));
                    return false;
                }
                else
                {
                    Debug.LogError(String.Format("The parameter ({0}) is not of type 'Vector2'. Rendering will be bypassed.", PositionName));
                    return false;
                }
            }

            // Verify that the parameter exists and an alignment for the rendered object based on the screen position
            if (!message.HasParameter<ARAlignment>(AlignmentName))
            {
                if (!message.HasParameter(AlignmentName))
                {
                    Debug.LogError(String.Format("The parameter ({0}) was not of provided AND the parameter ({1}) was not provided. Please provide one of these parameters.", AlignmentName, RectName));
                    return false;
                }
                else
                {
                    Debug.LogError(String.Format("The parameter ({0}) is not of type 'ARAlignment'. Rendering will be bypassed.", AlignmentName));
                    return false;
                }
            }
            // Both values are read only after both checks pass, so a bad alignment rejects the
            // call even when the position is valid.
            Vector2 screenPosition = message.GetParameter<Vector2>(PositionName);
            ARAlignment alignment = message.GetParameter<ARAlignment>(AlignmentName);

            rect = CalcRect(layoutType, screenPosition, alignment, scale);
        }

        #endregion

        // Verify if an 'adService' parameter is provided, set it to VALTELOR by default
        AdServices adService = message.GetParameter<AdServices>(AdServiceName);
        // NOTHING is treated as unset and replaced with VALTELOR.
        if (adService.Equals(AdServices.NOTHING))
        {
            adService = AdServices.VALTELOR;
        }

        return Render(objectToRender, layoutType, adService, rect);
        
    }

    /// <summary>
    /// This function will provide the location and size of to render the sponsored content based on the Ad Layout.
    /// </summary>
    /// <param name="layoutType">The type of add to render</param>
    /// <param name="screenPosition">The screen position in percentage, 1.0 is 100% of the screen</param>
    /// <param name="alignment">The alignment of the content in it's rect</param>
    /// <param name="scale">Scale to provide the ad rect based on the provided default size for each ad layout</param>
    /// <returns></returns>
    protected virtual Rect CalcRect(AdLayoutType layoutType, Vector2 screenPosition, ARAlignment alignment, float scale)
    {
        // Set a default rect, this will be set to whatever is appropriate for the ad layout type
        float width = 0, height = 0;

        // Banner, leaderboard and full sizes are defined for an 800 px wide screen and scaled by
        // Screen.width / 800. For example, on a 1600 px wide screen the banner becomes 640x100.
        float referenceScreenWidth = 800f;
        switch (layoutType)
        {
            case AdLayoutType.click_full:
                width = 800f;
                height = 480f;
                float ratioWidthFull = Screen.width / referenceScreenWidth;
                width *= ratioWidthFull;
                height *= ratioWidthFull;
                break;

            case AdLayoutType.click_banner:
                width = 320f;
                height = 50f;
                float ratioWidthBanner = Screen.width / referenceScreenWidth;
                width *= ratioWidthBanner;
                height *= ratioWidthBanner;
                break;

            case AdLayoutType.click_leaderboard:
                width = 728f;
                height = 90f;
                float ratioWidthLeaderboard = Screen.width / referenceScreenWidth;
                width *= ratioWidthLeaderboard;
                height *= ratioWidthLeaderboard;
                break;

            case AdLayoutType.click_skyscraper:
                width = 120f;
                height = 600f;
                // The skyscraper is fitted to screen height instead, keeping its 1:5 ratio. For
                // example, on a 1200 px tall screen it becomes 240x1200 before scale.
                float ratioHeightSkyscraper = Screen.height / height;
                width *= ratioHeightSkyscraper;
                height *= ratioHeightSkyscraper;
                break;
        }

        // Scale is applied after the screen fit, so a scaled skyscraper can exceed the screen
        // height. An unlisted layout type reaches here with 0x0.
        width = width * scale;
        height = height * scale;

        // Align first, then move. AlignRect always starts from the origin, so reversing the order
        // would discard the screen offset.
        Rect rect = AlignRect(width, height, alignment);
        rect = MoveRect(rect, screenPosition);

        return rect;

    }
    /// <summary>
    /// This method takes a width, height, and alignment and provides a rect with x and y correct to the provided screen position. Position is not movable here.
    /// </summary>
    /// <param name="width">The width of the Rect</param>
    /// <param name="height">The height of the Rect</param>
    /// <param name="alignment">The alignment of the resulting Rect in it's space</param>
    /// <returns></returns>
    public Rect AlignRect(float width, float height, ARAlignment alignment)
    {
        Rect rect = new Rect(0,0, width, height);

        // Offsets place the anchor point at the named corner or edge, with y growing downward in
        // GUI space. An unlisted alignment keeps the TOP_LEFT placement.
        switch (alignment)
        {

            case ARAlignment.TOP_LEFT:
                rect.x = 0f;
                rect.y = 0f;
                break;

            case ARAlignment.TOP_CENTER:
                rect.x = -width / 2f;
                rect.y = 0f;
                break;
           
            case ARAlignment.TOP_RIGHT:
                rect.x = (-width);
                rect.y = 0f;
                break;

            case ARAlignment.BOTTOM_CENTER:
                rect.x = -width / 2f;
                rect.y = (-height);
                break;

            case ARAlignment.BOTTOM_LEFT:
                rect.x = 0f;
                rect.y = (-height);
                break;

            case ARAlignment.BOTTOM_RIGHT:
                rect.x = (-width);
                rect.y = (-height);
                break;

            case ARAlignment.MIDDLE_CENTER:
                rect.x = -width / 2f;
                rect.y = -height / 2f;
                break;

            case ARAlignment.MIDDLE_LEFT:
                rect.x = 0f;
                rect.y = -height / 2f;
                break;

            case ARAlignment.MIDDLE_RIGHT:
                rect.x = (-width);
                rect.y = -height / 2f;
                break;
        }

        return rect;
    }

    /// <summary>
    /// This renderer moves the rendered objects rect to the specified screen position in percentage
    /// </summary>
    /// <param name="rect">The rect to adjust the position of</param>
    /// <param name="screenPosition">The target position defined as a percentage of screen dimensions</param>
    /// <returns></returns>
    public Rect MoveRect(Rect rect, Vector2 screenPosition)
    {
        Rect resultRect = new Rect(rect);
        // screenPosition is a fraction of the screen. For example, (0.5, 0.5) on 1920x1080 adds
        // (960, 540) to the aligned rect.
        resultRect.x += screenPosition.x * Screen.width;
        resultRect.y += screenPosition.y * Screen.height;

        return resultRect;
    }

    /// <summary>
    /// The rect defined by this renderer for the banner ad type
    /// </summary>
    public Rect RectBanner
    {
        get
        {
            // Anchored at the origin with TOP_LEFT, so x and y are 0 and only the size is
            // meaningful.
            return CalcRect(AdLayoutType.click_banner, Vector2.zero, ARAlignment.TOP_LEFT, 1f);
        }
    }

    /// <summary>
    /// The rect defined by this renderer for the leaderboard ad type
    /// </summary>
    public Rect RectLeaderboard
    {
        get
        {
            return CalcRect(AdLayoutType.click_leaderboard, Vector2.zero, ARAlignment.TOP_LEFT, 1f);
        }
    }

    /// <summary>
    /// The rect defined by this renderer for the full ad type
    /// </summary>
    public Rect RectFull
    {
        get
        {
            // MIDDLE_CENTER at the origin gives negative x and y of half the size. For example, on
            // an 800 px wide screen the result is 800x480 at (-400, -240).
            return CalcRect(AdLayoutType.click_full, Vector2.zero, ARAlignment.MIDDLE_CENTER, 1f);
        }
    }

    /// <summary>
    /// The rect defined by this renderer for the skyscrapper ad type
    /// </summary>
    public Rect RectSkyscrapper
    {
        get
        {
            return CalcRect(AdLayoutType.click_skyscraper, Vector2.zero, ARAlignment.TOP_LEFT, 1f);
        }
    }

}
