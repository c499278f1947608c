// Stand-in for EasyTouch (Hedgehog Team, 3.x API): each frame it reads the engine's Input (touches, else the
// left mouse button, which the host's taps feed) and raises On_SimpleTap when a press is released, with the screen
// position. The host makes no drags or pinches, so those events never fire. An EasyTouch object creates itself on
// the first tap subscription when the scene holds none.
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
    static event GestureHandler simpleTap;

    public static event GestureHandler On_SimpleTap { add { Ensure(); simpleTap += value; } remove { simpleTap -= value; } }
    public static event GestureHandler On_DragStart { add { } remove { } }
    public static event GestureHandler On_Drag { add { } remove { } }
    public static event GestureHandler On_DragEnd { add { } remove { } }
    public static event GestureHandler On_PinchIn { add { } remove { } }
    public static event GestureHandler On_PinchOut { add { } remove { } }
    public static event GestureHandler On_PinchEnd { add { } remove { } }

    bool pressed;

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
        bool down, up;
        Vector2 pos;
        Touch[] touches = Input.touches;
        if (touches.Length > 0)
        {
            pos = touches[0].position;
            down = touches[0].phase == TouchPhase.Began;
            up = touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled;
        }
        else
        {
            down = Input.GetMouseButtonDown(0);
            up = Input.GetMouseButtonUp(0);
            pos = Input.mousePosition;
        }
        if (down) pressed = true;
        if (up && pressed)
        {
            pressed = false;
            if (simpleTap != null) simpleTap(new Gesture { position = pos, touchCount = 1 });
        }
    }
}
