// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.Events) and the immediate-mode GUI: the
// state the scripts set and read, and the events a player's clicks fire. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    /// <summary>
    /// Only AddListener and Invoke exist here; Unity's UnityEvent also has RemoveListener and
    /// RemoveAllListeners.
    /// </summary>
    public class UnityEvent : IFreshOnInstantiate
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action a) => listeners.Add(a);
        public void Invoke() { foreach (Action a in listeners.ToArray()) a(); }
    }
    public class UnityEvent<T> : IFreshOnInstantiate
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> a) => listeners.Add(a);
        public void Invoke(T v) { foreach (Action<T> a in listeners.ToArray()) a(v); }
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperCenter, MiddleCenter }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Canvas : Behaviour
    {
        internal override void OnAdded() { if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>(); }
    }

    public class CanvasRenderer : Component
    {
        float alpha = 1f, fadeFrom, fadeTo = 1f, fadeStart, fadeDuration;
        /// <summary>The alpha, part way through a cross-fade (in game time).</summary>
        public float GetAlpha()
        {
            if (fadeDuration <= 0) return alpha;
            return Mathf.Lerp(fadeFrom, fadeTo, (Time.time - fadeStart) / fadeDuration);
        }
        public void SetAlpha(float a) { alpha = a; fadeDuration = 0; }
        internal void Fade(float to, float duration)
        {
            fadeFrom = GetAlpha(); fadeTo = to; alpha = to;
            fadeStart = Time.time; fadeDuration = duration;
        }
    }

    /// <summary>Immediate GUI: DrawTexture is remembered for the host, text controls and buttons take what the host typed or pressed.</summary>
    public static class GUI
    {
        static readonly List<(Rect, Texture)> drawing = new List<(Rect, Texture)>();
        static readonly Dictionary<int, string> typed = new Dictionary<int, string>();
        static readonly HashSet<string> pressed = new HashSet<string>();
        static int textIndex;

        public static IReadOnlyList<(Rect rect, Texture texture)> Drawn { get; private set; } = new List<(Rect, Texture)>();
        /// <summary>The host types into the N-th text control of the next OnGUI pass.</summary>
        public static void Type(int index, string text) => typed[index] = text;
        /// <summary>The host presses the OnGUI button with this label, once.</summary>
        public static void Press(string label) => pressed.Add(label);

        internal static void Reset() { drawing.Clear(); typed.Clear(); pressed.Clear(); Drawn = new List<(Rect, Texture)>(); }
        internal static void BeginFrame() { drawing.Clear(); textIndex = 0; }
        internal static void EndFrame() { Drawn = drawing.ToList(); }

        public static void DrawTexture(Rect position, Texture image) => drawing.Add((position, image));
        public static string TextArea(Rect position, string text) => TextControl(text);
        public static string TextField(Rect position, string text) => TextControl(text);
        static string TextControl(string text)
        {
            int i = textIndex++;
            if (typed.TryGetValue(i, out string t)) { typed.Remove(i); return t; }
            return text;
        }
        public static bool Button(Rect position, string text) => pressed.Remove(text);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class UIBehaviour : MonoBehaviour { }

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
        /// <summary>
        /// ignoreTimeScale is ignored: the fade always runs on Time.time, while Unity fades on
        /// unscaled time when it is true.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.Fade(alpha, duration);
        internal override void OnAdded() { if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>(); }
    }

    public class MaskableGraphic : Graphic { }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public float lineSpacing = 1f;
        public TextAnchor alignment;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
    }

    public class Selectable : UIBehaviour
    {
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        ToggleGroup grp;
        bool on = true;
        public ToggleGroup group
        {
            get { return grp; }
            set { grp?.toggles.Remove(this); grp = value; grp?.toggles.Add(this); }
        }
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                // There is no allowSwitchOff here; the group acts as if it were false, turning a
                // toggle back on when switching it off would leave none on.
                if (grp != null && isActiveAndEnabled && (on || !grp.AnyTogglesOn()))
                {
                    on = true;
                    foreach (Toggle other in grp.toggles.ToArray()) if (other != this && other.isActiveAndEnabled) other.isOn = false;
                }
                graphic?.canvasRenderer.SetAlpha(on ? 1f : 0f);
                onValueChanged.Invoke(on);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        internal bool AnyTogglesOn() => toggles.Any(t => t.isOn && t.isActiveAndEnabled);
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float val;
        public float value
        {
            get { return val; }
            set
            {
                // The range is fixed at 0 to 1; Unity's Slider clamps to its minValue and
                // maxValue, which can be changed.
                float v = Mathf.Clamp01(value);
                if (v == val) return;
                val = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
