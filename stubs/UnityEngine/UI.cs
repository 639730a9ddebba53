// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, Canvas, Sprite) and the immediate-mode GUI: they hold what the scripts set.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Canvas : Behaviour { }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1 }
    public class GUIStyleState { public Color textColor; }
    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>Stand-in only: the labels drawn in this frame's OnGUI.</summary>
        public static readonly List<(Rect position, string text, GUIStyle style)> Drawn = new List<(Rect, string, GUIStyle)>();
        public static void Label(Rect position, string text, GUIStyle style) => Drawn.Add((position, text, style));
        internal static void BeginFrame() => Drawn.Clear();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Image : MonoBehaviour
    {
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public bool interactable { get; set; } = true;
        /// <summary>The scene wires it in the inspector: tests AddListener the handler; EngineHost.Click taps it.</summary>
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class ScrollRect : MonoBehaviour { }
}
