// Stand-in for EasyTouch (Hedgehog Team, 3.x API): each frame it reads the engine's Input (touches, else the
// left mouse button, which the host's taps feed) and raises the gesture events the game subscribes to: a simple tap
// when a press is released unmoved, drag start/drag/end for one finger that moves (deltaPosition), pinch in/out/end
// for two fingers that come together or part (deltaPinch: how far their distance changed). An EasyTouch object creates
// itself on the first subscription when the scene holds none.
using UnityEngine;

public class Gesture
{
    public Vector2 position;
    public Vector2 deltaPosition;
    public int touchCount;
    public float deltaPinch;
    public bool isHoverReservedArea;
}

public class EasyTouch : MonoBehaviour
{
    public delegate void GestureHandler(Gesture gesture);

    static EasyTouch instance;
    static event GestureHandler simpleTap, dragStart, drag, dragEnd, pinchIn, pinchOut, pinchEnd;

    public static event GestureHandler On_SimpleTap { add { Ensure(); simpleTap += value; } remove { simpleTap -= value; } }
    public static event GestureHandler On_DragStart { add { Ensure(); dragStart += value; } remove { dragStart -= value; } }
    public static event GestureHandler On_Drag { add { Ensure(); drag += value; } remove { drag -= value; } }
    public static event GestureHandler On_DragEnd { add { Ensure(); dragEnd += value; } remove { dragEnd -= value; } }
    public static event GestureHandler On_PinchIn { add { Ensure(); pinchIn += value; } remove { pinchIn -= value; } }
    public static event GestureHandler On_PinchOut { add { Ensure(); pinchOut += value; } remove { pinchOut -= value; } }
    public static event GestureHandler On_PinchEnd { add { Ensure(); pinchEnd += value; } remove { pinchEnd -= value; } }

    bool pressed, dragging;
    float pinchDistance;

    static void Ensure()
    {
        if (instance != null) return;
        GameObject go = new GameObject("EasyTouch");
        DontDestroyOnLoad(go);
        go.AddComponent<EasyTouch>();
    }

    void Awake() { if (instance == null) instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }

    void Update()
    {
        if (instance != this) return;
        bool down, up, moved = false;
        Vector2 pos, delta = Vector2.zero;
        Touch[] touches = Input.touches;
        if (touches.Length == 2) { Pinch(touches[0], touches[1]); return; }
        if (touches.Length > 0)
        {
            pos = touches[0].position;
            delta = touches[0].deltaPosition;
            down = touches[0].phase == TouchPhase.Began;
            moved = touches[0].phase == TouchPhase.Moved;
            up = touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled;
        }
        else
        {
            down = Input.GetMouseButtonDown(0);
            up = Input.GetMouseButtonUp(0);
            pos = Input.mousePosition;
        }
        if (down) pressed = true;
        Gesture g = new Gesture { position = pos, deltaPosition = delta, touchCount = 1 };
        if (moved && pressed)
        {
            if (!dragging) Raise(dragStart, g);
            dragging = true;
            Raise(drag, g);
        }
        if (up && pressed)
        {
            pressed = false;
            Raise(dragging ? dragEnd : simpleTap, g);
            dragging = false;
        }
    }

    void Pinch(Touch a, Touch b)
    {
        float distance = Vector2.Distance(a.position, b.position);
        Gesture g = new Gesture { position = (a.position + b.position) / 2f, touchCount = 2, deltaPinch = Mathf.Abs(distance - pinchDistance) };
        if (a.phase == TouchPhase.Moved || b.phase == TouchPhase.Moved) Raise(distance > pinchDistance ? pinchOut : pinchIn, g);
        if (a.phase == TouchPhase.Ended || b.phase == TouchPhase.Ended) Raise(pinchEnd, g);
        pinchDistance = distance;
    }

    static void Raise(GestureHandler handler, Gesture g) { if (handler != null) handler(g); }
}
