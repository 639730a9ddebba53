// Stand-in for Unity's Input, Screen, EventSystems and Analytics: they answer what the host feeds (EngineHost below) and keep what was sent.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum KeyCode { B = 98, C = 99, E = 101, T = 116, Keypad0 = 256, F10 = 291, LeftShift = 304 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly List<Touch> fingers = new List<Touch>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static int touchCount => fingers.Count;
        public static Touch[] touches => fingers.ToArray();

        /// <summary>End of frame: Down flags clear, lifted fingers go, the rest rest (Stationary) until fed again.</summary>
        internal static void EndFrame()
        {
            down.Clear();
            fingers.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < fingers.Count; i++) fingers[i] = new Touch { fingerId = fingers[i].fingerId, position = fingers[i].position, phase = TouchPhase.Stationary };
        }

        internal static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
        internal static void Release(KeyCode key) => held.Remove(key);
        internal static void Feed(Touch[] touches) { fingers.Clear(); fingers.AddRange(touches); }
        internal static void Reset() { held.Clear(); down.Clear(); fingers.Clear(); }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public static partial class EngineHost
    {
        /// <summary>Holds a key down; GetKeyDown answers true in the next frame only.</summary>
        public static void PressKey(KeyCode key) => Input.Press(key);
        public static void ReleaseKey(KeyCode key) => Input.Release(key);
        /// <summary>The fingers on the screen from the next frame; after it Began/Moved become Stationary, Ended/Canceled go.</summary>
        public static void SetTouches(params Touch[] touches) => Input.Feed(touches);
        /// <summary>Whether the pointer (a touch's fingerId) is over UI, as EventSystem.IsPointerOverGameObject answers.</summary>
        public static void SetPointerOverUI(int pointerId, bool over) { if (over) EventSystem.overUI.Add(pointerId); else EventSystem.overUI.Remove(pointerId); }
        public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }
        /// <summary>A player's tap on a button: its onClick runs only if the button is active, enabled and interactable.</summary>
        public static void Click(UI.Button button) { if (button.isActiveAndEnabled && button.interactable) button.onClick.Invoke(); }

        static partial void ResetEngineModules()
        {
            Input.Reset();
            EventSystem.Reset();
            GUI.Drawn.Clear();
            AudioListener.pause = false;
            Analytics.Analytics.Events.Clear();
            SetScreenSize(1920, 1080);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        internal static readonly HashSet<int> overUI = new HashSet<int>();

        public static EventSystem current => systems.Count > 0 ? systems[0] : null;
        public bool IsPointerOverGameObject(int pointerId) => overUI.Contains(pointerId);

        protected internal override void OnEngineEnable() => systems.Add(this);
        protected internal override void OnEngineDisable() => systems.Remove(this);
        internal static void Reset() { systems.Clear(); overUI.Clear(); }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>Stand-in only: the events sent, in order (a transaction is kept as "transaction").</summary>
        public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string, IDictionary<string, object>)>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            Events.Add((customEventName, eventData));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency) =>
            CustomEvent("transaction", new Dictionary<string, object> { ["productId"] = productId, ["amount"] = amount, ["currency"] = currency });
    }
}
