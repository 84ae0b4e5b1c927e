// Stand-in for the Unity engine: UI controls (Button, Slider, Toggle); the button and toggle events call their listeners.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class Selectable : EventSystems.UIBehaviour {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable {
        public class ButtonClickedEvent : UnityEvent { }
        [NonSerialized] readonly ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } }
    }

    public class Slider : Selectable {
        [SerializeField] float m_MinValue = 0f, m_MaxValue = 1f, m_Value;

        /// <summary>
        /// Unlike Unity's Slider, minValue and maxValue are read-only here, and setting value
        /// raises no event, where Unity's calls onValueChanged.
        /// </summary>
        public float minValue { get { return m_MinValue; } }
        public float maxValue { get { return m_MaxValue; } }
        /// <summary>Clamped to [minValue, maxValue].</summary>
        public virtual float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); } }
    }

    public class Toggle : Selectable {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [NonSerialized] readonly ToggleEvent m_OnValueChanged = new ToggleEvent();
        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } }
        /// <summary>A change calls onValueChanged.</summary>
        public bool isOn { get { return m_IsOn; } set { if (m_IsOn == value) return; m_IsOn = value; m_OnValueChanged.Invoke(value); } }
    }
}
