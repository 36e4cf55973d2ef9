// Stand-in for Unity (UnityEngine.UI, Events, EventSystems, Audio): controls keep their values and
// raise their events; nothing is drawn. A plain replacement written for this project, not Unity's code.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        UnityAction m_calls;

        public void AddListener(UnityAction call) { m_calls += call; }
        public void RemoveListener(UnityAction call) { m_calls -= call; }
        public void Invoke() { if (m_calls != null) m_calls(); }
    }

    public class UnityEvent<T0>
    {
        UnityAction<T0> m_calls;

        public void AddListener(UnityAction<T0> call) { m_calls += call; }
        public void RemoveListener(UnityAction<T0> call) { m_calls -= call; }
        public void Invoke(T0 arg0) { if (m_calls != null) m_calls(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }
        protected virtual void OnDestroy() { }
    }

    public class PointerEventData { }

    public class EventTrigger : MonoBehaviour
    {
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        protected Graphic() { color = new Color(1, 1, 1, 1); }

        public virtual Color color { get; set; }

        public virtual void SetMaterialDirty() { }
        public virtual void SetVerticesDirty() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public class VertexHelper
    {
        public int currentVertCount { get; private set; }

        public void AddVert(Vector3 position) { currentVertCount++; }
        public void Clear() { currentVertCount = 0; }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; }
    }

    public class Image : Graphic { }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public Selectable()
        {
            interactable = true;
            transition = Transition.ColorTint;
        }

        public bool interactable { get; set; }
        public Transition transition { get; set; }
    }

    // onClick.Invoke() stands for a click.
    public class Button : Selectable
    {
        readonly UnityEvent m_onClick = new UnityEvent();

        public UnityEvent onClick { get { return m_onClick; } }
    }

    public class Slider : Selectable
    {
        readonly UnityEvent<float> m_onValueChanged = new UnityEvent<float>();
        float m_value;

        public UnityEvent<float> onValueChanged { get { return m_onValueChanged; } }

        public float value
        {
            get { return m_value; }
            set
            {
                // Always clamps to 0..1, because this stub has no minValue, maxValue or
                // wholeNumbers. Unity's Slider clamps to its own min and max, which default to 0
                // and 1, and rounds the value when wholeNumbers is set.
                value = Mathf.Clamp01(value);
                if (m_value == value) return;
                m_value = value;
                m_onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        readonly UnityEvent<string> m_onValueChanged = new UnityEvent<string>();
        string m_text = string.Empty;

        public UnityEvent<string> onValueChanged { get { return m_onValueChanged; } }

        public string text
        {
            get { return m_text; }
            set
            {
                if (m_text == value) return;
                m_text = value;
                m_onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            // Any name is stored here and true is returned. Unity's AudioMixer returns false and
            // stores nothing when the name is not an exposed parameter.
            m_values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_values.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        readonly AudioMixer m_audioMixer;

        public AudioMixerGroup(AudioMixer audioMixer)
        {
            m_audioMixer = audioMixer;
        }

        public AudioMixer audioMixer { get { return m_audioMixer; } }
    }
}
