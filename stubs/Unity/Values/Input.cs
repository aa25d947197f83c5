// Stand-in for Unity's UnityEngine.Input and Touch: there is no device; the input state is set by the host, the tests
// and Pointer while its fingers touch (SetKey, SetMouseButton, mousePosition, SetTouches, SetAxis). Default: nothing
// pressed, no touches.
// "Down"/"Up" answers hold during the next frame the player loop runs after the change, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        private static readonly HashSet<int> Buttons = new HashSet<int>();
        private static readonly Dictionary<object, int> DownFrame = new Dictionary<object, int>();
        private static readonly Dictionary<object, int> UpFrame = new Dictionary<object, int>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static Touch[] touchList = new Touch[0];

        public static bool mousePresent { get; set; } = true;
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static int touchCount { get { return touchList.Length; } }

        public static Touch GetTouch(int index) { return touchList[index]; }
        public static bool GetKey(KeyCode key) { return Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return InThisFrame(DownFrame, key); }
        public static bool GetKeyUp(KeyCode key) { return InThisFrame(UpFrame, key); }
        public static bool GetMouseButton(int button) { return Buttons.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return InThisFrame(DownFrame, button); }
        public static bool GetMouseButtonUp(int button) { return InThisFrame(UpFrame, button); }
        public static float GetAxis(string axisName) { return Axes.TryGetValue(axisName, out var v) ? v : 0f; }

        private static bool InThisFrame(Dictionary<object, int> changes, object input)
        {
            return changes.TryGetValue(input, out var frame) && frame == Time.frameCount;
        }

        // Host and test side.
        public static void SetKey(KeyCode key, bool held)
        {
            if (held ? Keys.Add(key) : Keys.Remove(key)) (held ? DownFrame : UpFrame)[key] = Time.frameCount + 1;
        }

        public static void SetMouseButton(int button, bool held)
        {
            if (held ? Buttons.Add(button) : Buttons.Remove(button)) (held ? DownFrame : UpFrame)[button] = Time.frameCount + 1;
        }

        // Frame numbers start again when the player is reset: what was pressed before is forgotten.
        internal static void Reset()
        {
            Keys.Clear();
            Buttons.Clear();
            DownFrame.Clear();
            UpFrame.Clear();
            touchList = new Touch[0];
        }

        public static void SetTouches(params Touch[] current) { touchList = current ?? new Touch[0]; }
        public static void SetAxis(string axisName, float value) { Axes[axisName] = value; }
    }
}
