// Stand-in for the Unity engine: UI controls (Button, Slider, Toggle, InputField) whose events call their listeners.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class Selectable : EventSystems.UIBehaviour {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>Interactable and active, as Unity checks before reacting to input.</summary>
        public virtual bool IsInteractable() { return m_Interactable; }
    }

    public class Button : Selectable {
        public class ButtonClickedEvent : UnityEvent { }
        [NonSerialized] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Slider : Selectable {
        public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;
        [NonSerialized] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }
        /// <summary>Clamped to [minValue, maxValue]; a change calls onValueChanged.</summary>
        public virtual float value { get { return m_Value; } set { Set(value, true); } }
        public float normalizedValue {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }
        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool sendCallback) {
            float v = m_MinValue <= m_MaxValue ? Mathf.Clamp(input, m_MinValue, m_MaxValue) : Mathf.Clamp(input, m_MaxValue, m_MinValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    public class Toggle : Selectable {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [NonSerialized] ToggleEvent m_OnValueChanged = new ToggleEvent();
        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        /// <summary>A change calls onValueChanged.</summary>
        public bool isOn { get { return m_IsOn; } set { if (m_IsOn == value) return; m_IsOn = value; m_OnValueChanged.Invoke(value); } }
        public void SetIsOnWithoutNotify(bool value) { m_IsOn = value; }
    }

    public class InputField : Selectable {
        public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [NonSerialized] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        /// <summary>A change calls onValueChanged.</summary>
        public string text { get { return m_Text; } set { value = value ?? ""; if (m_Text == value) return; m_Text = value; m_OnValueChanged.Invoke(value); } }
    }
}
