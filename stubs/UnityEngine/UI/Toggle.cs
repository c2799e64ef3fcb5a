// Stand-in for Unity UI's Toggle (isOn; a change invokes onValueChanged; a group keeps one on).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value);
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group && IsActive())
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn) m_Group.NotifyToggleOn(this);
                }
            }
        }

        private void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            m_OnValueChanged.Invoke(m_IsOn);
        }

        /// <summary>
        /// Any click flips the toggle because eventData is ignored; Unity flips it only for the
        /// left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        /// <summary>
        /// Only registers with the group; Unity also turns the group's other toggles off when this
        /// one is on.
        /// </summary>
        protected override void OnEnable()
        {
            if (m_Group) m_Group.RegisterToggle(this);
        }

        protected override void OnDisable()
        {
            if (m_Group) m_Group.UnregisterToggle(this);
        }
    }
}
