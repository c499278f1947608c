/*
 * Maps layout rectangles authored on a fixed 800 by 480 grid onto the real screen or a parent
 * rectangle, and drives a touch-scrolled immediate-mode GUI list. ARM.GetRectAR scales a rect's
 * size by the ratio of the available area to the grid, can force one axis's ratio onto the other,
 * shifts the origin so the chosen anchor point of the rect lands on the given position, then adds
 * that position. ARRect bundles those inputs and can chain to a parent ARRect, whose own result
 * becomes the area to scale into. ScrollViewer reads the first touch each frame in Update to drag
 * or coast scrollPosition, and Render lays out a scroll view inside its ARRect and raises three
 * render events in order.
 */
using System;
using UnityEngine;

/*
 * ARM STUFF
 */
public class ARM
{

    /// <summary>
    /// Reference grid size: every scale factor is the available width or height divided by these
    /// components, so a rect authored at 400x240 fills half of each axis at any resolution.
    /// </summary>
    public static Vector2 TargetAspectRatio = new Vector2(800, 480);

    private ARM() { }

    /// <summary>
    /// Gets the ar based rect metric related to the 800*480 grid
    /// its lines is duplicated from GetRectAR() but necessary for standalone usage
    /// </summary>
    /// <returns>The ar rect.</returns>
    /// <param name="rect">Rect.</param>
    /// <param name="screenPosition">Screen position.</param>
    /// <param name="alignment">Alignment.</param>
    public static Rect GetRectAR(ARAlignment alignment, PreserveAR preservation, Rect rect, Vector2 screenPosition)
    {
        // Position comes only from alignment and screenPosition; the incoming rect's x and y are
        // never read.
        Rect scaledRect = new Rect();

        float width = Screen.width;
        float height = Screen.height;
        // Per-axis scale factors: on a 1600x960 screen both are 2, on 1920x1080 they are 2.4 and
        // 2.25.
        float resolutionWidthToTargetWidth = width / TargetAspectRatio.x;
        float resolutionHeightToTargetHeight = height / TargetAspectRatio.y;

        // WIDTH copies the height ratio onto the width and HEIGHT copies the width ratio onto the
        // height, so both axes scale alike and the authored aspect is kept; any other value scales
        // each axis on its own. On 1920x1080 with WIDTH, a 100x50 rect becomes 225x112.5.
        if (preservation == PreserveAR.WIDTH)
        {
            resolutionWidthToTargetWidth = resolutionHeightToTargetHeight;
        }
        else if (preservation == PreserveAR.HEIGHT)
        {
            resolutionHeightToTargetHeight = resolutionWidthToTargetWidth;
        }

        Vector2 scaleAdjust = new Vector2(resolutionWidthToTargetWidth, resolutionHeightToTargetHeight);

        scaledRect.width = rect.width * scaleAdjust.x;
        scaledRect.height = rect.height * scaleAdjust.y;

        float rectWidth = scaledRect.width;
        float rectHeight = scaledRect.height;
        // Alignment picks the anchor point of the rect: x and y become the negative offset from
        // its top-left to that point, so MIDDLE_CENTER on a 225x112.5 rect gives (-112.5, -56.25).
        // A value not listed leaves x and y at zero, the same as TOP_LEFT.
        switch (alignment)
        {
            case ARAlignment.TOP_LEFT:
                scaledRect.x = 0;
                scaledRect.y = 0;
                break;
            case ARAlignment.TOP_CENTER:
                scaledRect.x = -rectWidth / 2;
                scaledRect.y = 0;
                break;
            case ARAlignment.TOP_RIGHT:
                scaledRect.x = -rectWidth;
                scaledRect.y = 0;
                break;
            case ARAlignment.BOTTOM_CENTER:
                scaledRect.x = -rectWidth / 2;
                scaledRect.y = -rectHeight;
                break;
            case ARAlignment.BOTTOM_LEFT:
                scaledRect.x = 0;
                scaledRect.y = -rectHeight;
                break;
            case ARAlignment.BOTTOM_RIGHT:
                scaledRect.x = -rectWidth;
                scaledRect.y = -rectHeight;
                break;
            case ARAlignment.MIDDLE_CENTER:
                scaledRect.x = -rectWidth / 2;
                scaledRect.y = -rectHeight / 2;
                break;
            case ARAlignment.MIDDLE_LEFT:
                scaledRect.x = 0;
                scaledRect.y = -rectHeight / 2;
                break;
            case ARAlignment.MIDDLE_RIGHT:
                scaledRect.x = -rectWidth;
                scaledRect.y = -rectHeight / 2;
                break;
        }

        // screenPosition is a fraction of the whole screen, not of the grid: (0.5, 0.5) on
        // 1920x1080 adds (960, 540), so with MIDDLE_CENTER the rect is centred on screen.
        scaledRect.x += Screen.width * screenPosition.x;
        scaledRect.y += Screen.height * screenPosition.y;

        return scaledRect;
    }


    /// <summary>
    /// Gets the ar based rect metric related to the 800*480 grid
    /// similar to a normal GUI.Rect but related to the 800*480 grid, 
    /// and the screen position is set on the gameobject
    /// </summary>
    /// <returns>The ar rect.</returns>
    /// <param name="rect">Rect.</param>
    /// <param name="owner">Owner.</param>
    public static Rect GetRectAR(ARAlignment alignment, PreserveAR preservation, Rect rect, GameObject owner)
    {
        // The owner's world x and y are used directly as screen fractions and z is dropped, so a
        // transform at (0.5, 1, 0) anchors at half the screen width and the full screen height.
        Vector3 temp = owner.transform.position;

        return GetRectAR(alignment, preservation, rect, new Vector2(temp.x, temp.y));
    }

    /// <summary>
    /// Gets the ar based rect metric related to the 800*480 grid
    /// size is set on the gameObject
    /// </summary>
    /// <returns>The ar rect.</returns>
    /// <param name="owner">Owner.</param>
    /// <param name="size">Size.</param>
    public static Rect GetRectAR(ARAlignment alignment, PreserveAR preservation, GameObject owner, Vector2 size)
    {
        // Only the size matters here, since the main overload overwrites x and y.
        return GetRectAR(alignment, preservation, new Rect(0, 0, size.x, size.y), owner);
    }

    /// <summary>
    /// Same scaling and alignment as the first overload, except the area scaled into is the parent
    /// ARRect's result, else parentRect, else the whole screen, and screenPosition may be given in
    /// grid units.
    /// </summary>
    public static Rect GetRectAR(ARRect rect)
    {
        Rect scaledRect = new Rect();
        Rect parentRect = new Rect(0, 0, Screen.width, Screen.height);
        // parent wins over parentRect when both are set; a parent is resolved by calling back into
        // this method, so a whole chain is recomputed from its root on every call and must end.
        if (rect.parent != null)
            parentRect = rect.parent.GetRectAR();
        else if (rect.parentRect != null)
            parentRect = rect.parentRect.Value;


        // Only the parent's size is used; its x and y never enter the result, so the returned rect
        // is relative to the parent's origin.
        Vector2 parentDimension = new Vector2(parentRect.width, parentRect.height);

        float width = parentDimension.x;
        float height = parentDimension.y;
        float resolutionWidthToTargetWidth = width / TargetAspectRatio.x;
        float resolutionHeightToTargetHeight = height / TargetAspectRatio.y;

        if (rect.preservation == PreserveAR.WIDTH)
        {
            resolutionWidthToTargetWidth = resolutionHeightToTargetHeight;
        }
        else if (rect.preservation == PreserveAR.HEIGHT)
        {
            resolutionHeightToTargetHeight = resolutionWidthToTargetWidth;
        }

        Vector2 scaleAdjust = new Vector2(resolutionWidthToTargetWidth, resolutionHeightToTargetHeight);

        scaledRect.width = rect.rect.width * scaleAdjust.x;
        scaledRect.height = rect.rect.height * scaleAdjust.y;

        float rectWidth = scaledRect.width;
        float rectHeight = scaledRect.height;
        switch (rect.alignment)
        {
            case ARAlignment.TOP_LEFT:
                scaledRect.x = 0;
                scaledRect.y = 0;
                break;
            case ARAlignment.TOP_CENTER:
                scaledRect.x = -rectWidth / 2;
                scaledRect.y = 0;
                break;
            case ARAlignment.TOP_RIGHT:
                scaledRect.x = -rectWidth;
                scaledRect.y = 0;
                break;
            case ARAlignment.BOTTOM_CENTER:
                scaledRect.x = -rectWidth / 2;
                scaledRect.y = -rectHeight;
                break;
            case ARAlignment.BOTTOM_LEFT:
                scaledRect.x = 0;
                scaledRect.y = -rectHeight;
                break;
            case ARAlignment.BOTTOM_RIGHT:
                scaledRect.x = -rectWidth;
                scaledRect.y = -rectHeight;
                break;
            case ARAlignment.MIDDLE_CENTER:
                scaledRect.x = -rectWidth / 2;
                scaledRect.y = -rectHeight / 2;
                break;
            case ARAlignment.MIDDLE_LEFT:
                scaledRect.x = 0;
                scaledRect.y = -rectHeight / 2;
                break;
            case ARAlignment.MIDDLE_RIGHT:
                scaledRect.x = -rectWidth;
                scaledRect.y = -rectHeight / 2;
                break;
        }

        //if the position is in percentage, translate into the related aspect position
        Vector2 relativeScreenPosition = rect.screenPosition;

        // With the percentage flag false, screenPosition is in grid units and is divided by
        // 800x480 into fractions: (400, 120) becomes (0.5, 0.25).
        if (!rect.screenPositionIsPercentage)
        {
            relativeScreenPosition = new Vector2(rect.screenPosition.x / TargetAspectRatio.x, rect.screenPosition.y / TargetAspectRatio.y);
        }

        // The fraction applies to the parent's size, so (0.5, 0.5) inside a 600x400 parent adds
        // (300, 200).
        scaledRect.x += parentDimension.x * relativeScreenPosition.x;
        scaledRect.y += parentDimension.y * relativeScreenPosition.y;

        return scaledRect;
    }
}

/// <summary>
/// Serializable so Unity can store its layout fields; the defaults anchor the rect's centre at the
/// middle of its parent area.
/// </summary>
[System.Serializable]
public class ARRect
{
    /// <summary>
    /// Size in grid units; x and y are ignored because ARM.GetRectAR sets the position from
    /// alignment and screenPosition.
    /// </summary>
    public Rect rect;
    /// <summary>
    /// The anchor position of the ARRect's ScreenPosition
    /// </summary>
    public Vector2 screenPosition = Vector2.one * .5f;

    public ARAlignment alignment = ARAlignment.MIDDLE_CENTER;
    public PreserveAR preservation;

    /// <summary>
    /// Optional enclosing ARRect whose computed rect supplies the area size; checked before
    /// parentRect.
    /// </summary>
    public ARRect parent;
    /// <summary>
    /// Fixed area used when parent is null; null falls back to the full screen.
    /// </summary>
    public Rect? parentRect = null;

    /// <summary>
    /// true means screenPosition is a fraction of the parent area; false means it is in 800x480
    /// grid units.
    /// </summary>
    public bool screenPositionIsPercentage = true;

    public ARRect()
    {

    }

    public Rect GetRectAR()
    {
        return ARM.GetRectAR(this);
    }

    /// <summary>
    /// Computes the rect at another anchor and leaves this instance as it was: grid units are
    /// turned into fractions here, then the position and a true percentage flag are swapped in for
    /// the call and both fields are restored.
    /// </summary>
    public Rect GetRectAR(Vector2 screenPos, bool isPercentage)
    {
        if (!isPercentage)
        {
            screenPos = new Vector2(screenPos.x / ARM.TargetAspectRatio.x, screenPos.y / ARM.TargetAspectRatio.y);
        }

        Vector2 previousScreenPosition = this.screenPosition;
        bool previousIsPercentage = this.screenPositionIsPercentage;
        this.screenPosition = screenPos;
        this.screenPositionIsPercentage = true;
        Rect ret = this.GetRectAR();
        this.screenPosition = previousScreenPosition;
        this.screenPositionIsPercentage = previousIsPercentage;

        return ret;
    }

    public Rect GetRectAR(Vector2 screenPos)
    {
        return GetRectAR(screenPos, true);
    }

    public ARRect Duplicate()
    {
        // Copies every field; the parent reference is shared, not cloned, so both copies follow
        // the same parent.
        return new ARRect { rect = new Rect(this.rect), alignment = this.alignment, parent = this.parent, parentRect = this.parentRect, preservation = this.preservation, screenPosition = this.screenPosition, screenPositionIsPercentage = this.screenPositionIsPercentage };
    }

    public void Draw(Color drawColor)
    {
        // The rect is in GUI coordinates with y growing downward, so each corner's y is flipped
        // with Screen.height - y into screen coordinates before projecting 5 units in front of
        // Camera.main.
        Rect r = this.GetRectAR();
        Vector3 topLeft = Camera.main.ScreenToWorldPoint(new Vector3(r.x, Screen.height - r.y, 5));
        Vector3 topRight = Camera.main.ScreenToWorldPoint(new Vector3(r.x + r.width, Screen.height - r.y, 5));
        Vector3 bottomRight = Camera.main.ScreenToWorldPoint(new Vector3(r.x + r.width, Screen.height - (r.y + r.height), 5));
        Vector3 bottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(r.x, Screen.height - (r.y + r.height), 5));

        // Duration 0 draws the outline for one frame only and depthTest false keeps it visible
        // through geometry, so Draw must be called every frame to stay on screen.
        Debug.DrawLine(topLeft, topRight, drawColor, 0f, false);
        Debug.DrawLine(topRight, bottomRight, drawColor, 0f, false);
        Debug.DrawLine(bottomRight, bottomLeft, drawColor, 0f, false);
        Debug.DrawLine(bottomLeft, topLeft, drawColor, 0f, false);
    }
}

/// <summary>
/// Settable copy of a Unity Touch holding only the fields the scroller reads; the implicit
/// conversion lets a Touch be passed wherever a MyTouch is expected.
/// </summary>
public class MyTouch {

    /// <summary>
    /// Leaves every field at its default so a touch can be built field by field.
    /// </summary>
    public MyTouch()
    {
    }

    public MyTouch(Touch touch)
    {
        fingerId = touch.fingerId;
        position = touch.position;
        deltaPosition = touch.deltaPosition;
        deltaTime = touch.deltaTime;
        phase = touch.phase;
    }

    public int fingerId { get; set; }
    public Vector2 position { get; set; }
    public Vector2 deltaPosition { get; set; }
    public float deltaTime { get; set; }
    public TouchPhase phase { get; set; }

    public static implicit operator MyTouch (Touch obj)
    {
        return new MyTouch(obj);
    }
}

/// <summary>
/// Update must run each frame to apply drags and inertia to scrollPosition; Render uses GUILayout
/// and so must be called during OnGUI.
/// </summary>
[System.Serializable]
public class ScrollViewer
{
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="ScrollViewer"/> allows vertical scrolling.
    /// </summary>
    /// <value><c>true</c> if allow vertical scrolling; otherwise, <c>false</c>.</value>
    public bool allowVerticalScrolling = true;
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="ScrollViewer"/> should allow horizontal scrolling.
    /// </summary>
    /// <value><c>true</c> if allow horizontal scrolling; otherwise, <c>false</c>.</value>
    public bool allowHorizontalScrolling = false;

    /// <summary>
    /// The horizontal scroll style.
    /// </summary>
    public string horizontalScrollStyleName = string.Empty;
    /// <summary>
    /// The scroll position.
    /// </summary>
    public Vector2 scrollPosition = Vector2.zero;
    /// <summary>
    /// The scroll velocity.
    /// </summary>
    private Vector2 scrollVelocity = Vector2.zero;
    /// <summary>
    /// The scroll speed.
    /// </summary>
    public float scrollSpeed = 1f;
    /// <summary>
    /// The scroll AR location.
    /// </summary>
    /// <value>The scroll AR location.</value>
    public ARRect scrollARRect;
    /// <summary>
    /// The scroll view AR location.
    /// </summary>
    /// <value>The scroll view AR rect.</value>
    public ARRect scrollViewARRect;
    /// <summary>
    /// Determines if its selected
    /// </summary>
    public bool selected = false;

    public event Action onRenderListBegin;
    public event Action onRenderList;
    public event Action onRenderListEnd;
    /// <summary>
    /// Last touch returned by GetScreenTouch, kept across frames so a Moved touch can be compared
    /// with where it began.
    /// </summary>
    MyTouch mouseTouch;
    /// <summary>
    /// Seconds over which a flick velocity is lerped down to zero.
    /// </summary>
    const float inertiaDuration = 1.5f;
    bool	mouseDown;
    bool Active = false;
    /// <summary>
    /// Time.time when a flick velocity was last captured; the start of the decay.
    /// </summary>
    float timeTouchPhaseEnded;

    /// <summary>
    /// Added to the app setting to give the distance a touch must travel from where it began before
    /// Moved is reported.
    /// </summary>
    public float defaultMoveSensitivity;

    public void Update()
    {
        // Only the first touch is read; with no touch, a stored velocity coasts the list.
        MyTouch myTouch = GetTouch();
        if (myTouch != null)
        {
            if (myTouch.phase == TouchPhase.Began)
            {
                selected = true;
                // A new touch stops any coasting.
                scrollVelocity = Vector2.zero;
            }
            else if (myTouch.phase == TouchPhase.Ended)
            {
                selected = false;
                
            }
            else if (myTouch.phase == TouchPhase.Moved)
            {
                // Clearing selected here is what lets the Stationary branch treat a later pause as
                // the end of a drag.
                selected = false;

                if (allowVerticalScrolling)
                {
                    // Vertical drag adds the finger delta and horizontal drag subtracts it, each
                    // scaled by scrollSpeed + 2; with scrollSpeed 1 a 10-pixel drag moves the
                    // content 30.
                    scrollPosition.y += myTouch.deltaPosition.y * (scrollSpeed + 2);

                }


                if (allowHorizontalScrolling)
                {
                    scrollPosition.x -= myTouch.deltaPosition.x * (scrollSpeed + 2);
                }
            }
            else if (myTouch.phase == TouchPhase.Stationary)
            {
  
                if (!selected)
                {
                    // A delta under 10 pixels keeps the previous velocity; otherwise velocity is
                    // pixels per second truncated to int, times scrollSpeed + 2: 20 pixels over
                    // 0.02 s gives 1000, then 3000 with scrollSpeed 1.
                    if (Mathf.Abs(myTouch.deltaPosition.y) >= 10f && allowVerticalScrolling)
                        scrollVelocity.y = (int)(myTouch.deltaPosition.y / myTouch.deltaTime) * (scrollSpeed + 2);

                    if (Mathf.Abs(myTouch.deltaPosition.x) >= 10f && allowHorizontalScrolling)
                        scrollVelocity.x = (int)(myTouch.deltaPosition.x / myTouch.deltaTime) * (scrollSpeed + 2);

                    // Restarts the decay clock whenever velocity is captured.
                    timeTouchPhaseEnded = Time.time;
                }
            }
        }
        else
        {
            selected = false;
            if (scrollVelocity != Vector2.zero)
            {
                // t is elapsed time over inertiaDuration and Lerp clamps it to 1, so velocity
                // falls linearly to zero after 1.5 s; 0.75 s after capture a 3000 velocity is 1500
                // and moves 1500 * Time.deltaTime that frame.
                float t = (Time.time - timeTouchPhaseEnded) / inertiaDuration;
                if (allowVerticalScrolling)
                {
                    float yVelocity = Mathf.Lerp(scrollVelocity.y, 0, t);
                    scrollPosition.y += yVelocity * Time.deltaTime;
                }
                if (allowHorizontalScrolling)
                {
                    float xVelocity = Mathf.Lerp(scrollVelocity.x, 0, t);
                    scrollPosition.x -= xVelocity * Time.deltaTime;
                }
                
                if (t >= inertiaDuration)
                    scrollVelocity = Vector2.zero;
            }
        }
    }

    /// <summary>
    /// Renders.
    /// </summary>
    public void Render()
    {
        // The area rect is recomputed each call, so the list follows resolution changes; the value
        // BeginScrollView returns is written back, so GUI scrolling and touch scrolling share
        // scrollPosition.
        GUILayout.BeginArea(scrollARRect.GetRectAR());
        // With horizontal scrolling and a style name, the horizontal bar uses that style from the
        // menu skin; otherwise both scrollbars get GUIStyle.none and are hidden.
        if (allowHorizontalScrolling && !string.IsNullOrEmpty(horizontalScrollStyleName))
            scrollPosition = GUILayout.BeginScrollView(scrollPosition, false, false, MenuManager.Instance.menuSkin.FindStyle(horizontalScrollStyleName), GUIStyle.none);
        else
            scrollPosition = GUILayout.BeginScrollView(scrollPosition, false, false, GUIStyle.none, GUIStyle.none);

        // Subscribers draw the content in three passes, begin, items and end, all inside the
        // scroll view.
        if (onRenderListBegin != null)
            onRenderListBegin();
        if (onRenderList != null)
            onRenderList();
        if (onRenderListEnd != null)
            onRenderListEnd();

        // Closes the scroll view and then the area, the reverse of the opening order; GUILayout
        // needs these calls paired.
        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Gets the touch.
    /// </summary>
    /// <returns>The touch.</returns>
    private MyTouch GetTouch()
    {
        // No touch yields null, which Update treats as the finger being up.
        if (Input.touchCount == 0)
            return null;

        MyTouch touch = GetScreenTouch(Input.touches[0]);

        return touch;
    }

    /// <summary>
    /// Gets the mouse touch.
    /// </summary>
    /// <returns>The mouse touch.</returns>
    private MyTouch GetMouseTouch()
    {
		bool	m_mouseState			=	Input.GetMouseButton(0);

		Vector2 m_mousePosition		=	new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

        if (mouseDown == true)
        {
            if (Active == true)
            {
                if (m_mouseState == true)
                {
                    MyTouch m_mouseTouch = new MyTouch();
                    m_mouseTouch.fingerId = 0;
                    m_mouseTouch.deltaPosition = m_mousePosition - mouseTouch.position;
                    m_mouseTouch.phase = TouchPhase.Moved;
                    m_mouseTouch.position = m_mousePosition;
                    m_mouseTouch.deltaTime = Time.deltaTime;
                    
                    if (mouseTouch.phase == TouchPhase.Began)
                    {
                        //Check if over xxx amount
                        Vector2 adjTouch = mouseTouch.position - m_mouseTouch.position;

                        if (adjTouch.magnitude < GetMoveSensitivity())
                            return mouseTouch;
                    }

                    mouseTouch = m_mouseTouch;   
                }
                else
                {                 
                    mouseTouch.fingerId = 0;
                    mouseTouch.deltaPosition = m_mousePosition - mouseTouch.position;
                    mouseTouch.phase = TouchPhase.Stationary;
                    mouseTouch.position = m_mousePosition;
                    mouseTouch.deltaTime = Time.deltaTime;
                    
                    Active = false;
                }
            }
        }
        else
        {
            if (m_mouseState == true)
            {
                if (CheckBounds(m_mousePosition))
                {
                    mouseTouch = new MyTouch();
                    mouseTouch.fingerId = 0;
                    mouseTouch.deltaPosition = Vector2.zero;
                    mouseTouch.phase = TouchPhase.Began;
                    mouseTouch.position = m_mousePosition;
                    mouseTouch.deltaTime = 0;
                    Active = true;
                }
                else
                {
                    Active = false;
                }
            }
            else
            {
                mouseTouch = null;
            }
        }
        
		mouseDown	=	m_mouseState;

        return mouseTouch;
    }

    
    private MyTouch GetScreenTouch(Touch touch)
    {
        // Began, Stationary and Ended replace the stored touch outright; a Moved touch is held
        // back while the finger stays within the move sensitivity of its Began position, so the
        // stored Began touch is returned again and small jitter does not scroll.
        switch (touch.phase)
        {
            case TouchPhase.Began:
            case TouchPhase.Stationary:
            case TouchPhase.Ended:
                mouseTouch = new MyTouch(touch);
                break;
            case TouchPhase.Moved:
                MyTouch newTouch = new MyTouch(touch);
                if (mouseTouch != null && mouseTouch.phase == TouchPhase.Began)
                {
                //Check if over xxx amount
                    Vector2 adjTouch = mouseTouch.position - newTouch.position;
                    // With a sensitivity of 15, a finger 10 pixels from where it began still
                    // reports Began; once past it the stored touch becomes Moved and later moves
                    // are not filtered.
                    if (adjTouch.magnitude < GetMoveSensitivity())
                        break;
                }
                mouseTouch = newTouch;
                break;
        }

        return mouseTouch;
    }

    private float GetMoveSensitivity()
    {
        // The app-wide setting is read from MenuManager on every call.
        return defaultMoveSensitivity + MenuManager.Instance.AppSettings.BaseScrollViewSpeed;
    }

    private bool CheckBounds(Vector2 mouse)
    {
        Rect r = scrollARRect.GetRectAR();
        // GetRectAR returns a rect relative to its parent's origin, so the immediate parent's x
        // and y are added back before the inclusive edge test.
        if (scrollARRect.parent != null)
        {
            Rect pr = scrollARRect.parent.GetRectAR();
            r.x += pr.x;
            r.y += pr.y;
        }

        return (mouse.x >= r.xMin && mouse.x <= r.xMax && mouse.y >= r.yMin && mouse.y <= r.yMax);
    }

    /// <summary>
    /// Running spacer totals: height sums horizontal spacers and width sums vertical ones, while x
    /// and y stay zero until resetSpacerCount.
    /// </summary>
    Rect spacerCount;
    public Rect drawHorizontalSpacer(float width, float height)
    {
        // A default ARRect scales the size from grid units to screen pixels per axis, with the
        // full screen as parent; the returned rect also carries a centred position that the
        // drawing ignores.
        ARRect tarRect = new ARRect();
        tarRect.rect.width = width;
        tarRect.rect.height = height;
        Rect rect = tarRect.GetRectAR();
        drawHorizontalSpacer(rect);
        return rect;
    }

    public void drawHorizontalSpacer(Rect rect)
    {
        // An empty label fixed to the rect's size reserves that much space in the current layout
        // group, inside wrappers pinned to the same size.
        GUILayout.BeginHorizontal(GUILayout.Width(rect.width), GUILayout.Height(rect.height));
        GUILayout.BeginVertical(GUILayout.Width(rect.width), GUILayout.Height(rect.height));
        GUILayout.Label(string.Empty, GUILayout.Width(rect.width), GUILayout.Height(rect.height));
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        // Adds the height, not the width, to the running total.
        spacerCount.height += rect.height;
    }

    public Rect drawVerticalSpacer(float width, float height)
    {
        ARRect tarRect = new ARRect();
        tarRect.rect.width = width;
        tarRect.rect.height = height;
        Rect rect = tarRect.GetRectAR();
        drawVerticalSpacer(rect);
        return rect;
    }

    public void drawVerticalSpacer(Rect rect)
    {
        GUILayout.BeginVertical(GUILayout.Width(rect.width), GUILayout.Height(rect.height));
        GUILayout.Label(string.Empty, GUILayout.Width(rect.width), GUILayout.Height(rect.height));
        GUILayout.EndVertical();
        // Adds the width, not the height, to the running total.
        spacerCount.width += rect.width;
    }

    public void resetSpacerCount()
    {
        spacerCount = new Rect(0, 0, 0, 0);
    }
    public float spacerWidth()
    {
        return spacerCount.width;
    }
    public float spacerHeight()
    {
        return spacerCount.height;
    }

    /// <summary>
    /// Clears all events related to rendering
    /// </summary>
    public void ClearRenderingEvents()
    {
        // Setting the events to null drops every subscriber at once.
        onRenderListBegin = null;
        onRenderList = null;
        onRenderListEnd = null;
    }
}
