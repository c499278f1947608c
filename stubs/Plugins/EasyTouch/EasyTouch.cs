// Stand-in for EasyTouch (Hedgehog Team, 3.x API): each frame it reads the engine's Input (touches, else the
// left mouse button, which the host's taps feed) and raises the gesture events the game subscribes to: simple tap,
// drag start/drag/end (one finger) and pinch in/out/end (two touches). The Gesture carries the screen position and
// the object hit by Physics.Raycast(Camera.main.ScreenPointToRay(position)). An EasyTouch object creates itself on
// the first subscription when the scene holds none.
using UnityEngine;

public class Gesture
{
    public Vector2 position;
    public Vector2 startPosition;
    public Vector2 deltaPosition;
    public int touchCount;
    public float deltaPinch;
    public float actionTime;
    public GameObject pickObject;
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

    public float maxTapTime = 0.5f;        // seconds: a longer press is not a tap
    public float dragThreshold = 10f;      // pixels moved before a press becomes a drag

    bool pressed, dragging, pinching;
    Vector2 startPos, lastPos;
    float startTime, lastPinchDistance;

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
        bool down, up, held;
        Vector2 pos;
        int count;
        Touch[] touches = Input.touches;
        if (touches != null && touches.Length > 0)
        {
            count = touches.Length;
            pos = touches[0].position;
            down = touches[0].phase == TouchPhase.Began;
            up = touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled;
            held = !up;
            if (count >= 2) { Pinch(touches); return; }
        }
        else
        {
            down = Input.GetMouseButtonDown(0);
            up = Input.GetMouseButtonUp(0);
            held = Input.GetMouseButton(0);
            pos = Input.mousePosition;
            count = down || up || held ? 1 : 0;
        }
        if (pinching) { pinching = false; Raise(pinchEnd, Make(pos, count)); }

        if (down) { pressed = true; dragging = false; startPos = lastPos = pos; startTime = Time.time; }
        if (!pressed) return;
        if (held && !up)
        {
            if (!dragging && (pos - startPos).magnitude > dragThreshold) { dragging = true; Raise(dragStart, Make(pos, count)); }
            else if (dragging && pos != lastPos) Raise(drag, Make(pos, count));
        }
        if (up)
        {
            pressed = false;
            if (dragging) { dragging = false; Raise(dragEnd, Make(pos, count)); }
            else if (Time.time - startTime <= maxTapTime) Raise(simpleTap, Make(pos, count));
        }
        lastPos = pos;
    }

    void Pinch(Touch[] touches)
    {
        if (dragging) { dragging = false; Raise(dragEnd, Make(lastPos, touches.Length)); }
        pressed = false;
        Vector2 center = (touches[0].position + touches[1].position) * 0.5f;
        float distance = (touches[0].position - touches[1].position).magnitude;
        if (!pinching) { pinching = true; lastPinchDistance = distance; return; }
        float delta = distance - lastPinchDistance;
        lastPinchDistance = distance;
        if (delta == 0f) return;
        Gesture g = Make(center, touches.Length);
        g.deltaPinch = Mathf.Abs(delta);
        Raise(delta < 0f ? pinchIn : pinchOut, g);
    }

    Gesture Make(Vector2 pos, int count)
    {
        Gesture g = new Gesture();
        g.position = pos;
        g.startPosition = startPos;
        g.deltaPosition = pos - lastPos;
        g.touchCount = count;
        g.actionTime = Time.time - startTime;
        Camera cam = Camera.main;
        RaycastHit hit;
        if (cam != null && Physics.Raycast(cam.ScreenPointToRay(pos), out hit) && hit.collider != null)
            g.pickObject = hit.collider.gameObject;
        return g;
    }

    static void Raise(GestureHandler handler, Gesture g) { if (handler != null) handler(g); }
}
