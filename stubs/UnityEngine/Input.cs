// Stand-in for Unity's Input: keys and taps come from the host (EngineHost.PressKey/Tap) and hold for one frame;
// a tap is a mouse/touch press at the point in one frame and its release in the next; a drag or pinch is one or two
// touches down, moved and lifted over three frames. No device sensors
// (LocationService is in Misc.cs).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27, F11 = 292, Mouse0 = 323 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public struct Touch
    {
        public int fingerId, tapCount;
        public Vector2 position, rawPosition, deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
    }
    public static class Input
    {
        internal static readonly List<KeyCode> queuedKeys = new List<KeyCode>();
        internal static readonly List<Vector2> queuedTaps = new List<Vector2>();
        internal static readonly List<Touch[]> queuedTouches = new List<Touch[]>();   // a gesture's touches, frame by frame
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static bool mouseDown, mouseUp, releasing;
        static Touch[] current = new Touch[0];
        internal static Vector2? tapBegan; // the tap pressed this frame, for GUI
        public static Vector3 mousePosition { get; private set; }
        public static bool simulateMouseWithTouches = true;
        public static readonly LocationService location = new LocationService();

        internal static void BeginFrame()
        {
            up.Clear(); up.UnionWith(down); down.Clear(); down.UnionWith(queuedKeys); queuedKeys.Clear();
            mouseUp = mouseDown; mouseDown = false;
            current = new Touch[0];
            tapBegan = null;
            if (releasing) { current = new[] { MakeTouch(TouchPhase.Ended) }; releasing = false; }
            else if (queuedTaps.Count > 0)
            {
                Vector2 p = queuedTaps[0];
                queuedTaps.RemoveAt(0);
                mousePosition = new Vector3(p.x, p.y, 0f);
                mouseDown = releasing = true;
                tapBegan = p;
                current = new[] { MakeTouch(TouchPhase.Began) };
            }
            else if (queuedTouches.Count > 0) { current = queuedTouches[0]; queuedTouches.RemoveAt(0); }
        }
        // the fingers down at their points, moved to their ends in the next frame, lifted in the one after
        internal static void QueueGesture(Vector2[] from, Vector2[] to)
        {
            Touch[][] frames = { new Touch[from.Length], new Touch[from.Length], new Touch[from.Length] };
            for (int i = 0; i < from.Length; i++)
            {
                frames[0][i] = new Touch { fingerId = i, position = from[i], rawPosition = from[i], phase = TouchPhase.Began };
                frames[1][i] = new Touch { fingerId = i, position = to[i], rawPosition = to[i], deltaPosition = to[i] - from[i], deltaTime = Time.deltaTime, phase = TouchPhase.Moved };
                frames[2][i] = new Touch { fingerId = i, position = to[i], rawPosition = to[i], phase = TouchPhase.Ended };
            }
            queuedTouches.AddRange(frames);
        }
        static Touch MakeTouch(TouchPhase ph)
        {
            Vector2 p = new Vector2(mousePosition.x, mousePosition.y);
            return new Touch { fingerId = 0, tapCount = 1, position = p, rawPosition = p, deltaTime = Time.deltaTime, phase = ph };
        }
        internal static void Reset() { queuedKeys.Clear(); queuedTaps.Clear(); queuedTouches.Clear(); down.Clear(); up.Clear(); mouseDown = mouseUp = releasing = false; tapBegan = null; current = new Touch[0]; }

        public static bool GetKey(KeyCode k) { return down.Contains(k) || (k == KeyCode.Mouse0 && mouseDown); }
        public static bool GetKeyDown(KeyCode k) { return GetKey(k); }
        public static bool GetKeyUp(KeyCode k) { return up.Contains(k) || (k == KeyCode.Mouse0 && mouseUp); }
        public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
        public static int touchCount { get { return current.Length; } }
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static Touch GetTouch(int index) { return current[index]; }
    }
}
