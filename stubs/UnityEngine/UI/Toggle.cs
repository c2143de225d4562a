// Stand-in for Unity's UI: Toggle and ToggleGroup. Setting isOn raises onValueChanged when it changes;
// a toggle turned on in a group turns the group's other toggles off, as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        void OnEnable() { SetToggleGroup(m_Group, false); }

        void OnDisable() { SetToggleGroup(null, false); }

        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null) m_Group.toggles.Remove(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup == null || !IsActive()) return;
            if (!newGroup.toggles.Contains(this)) newGroup.toggles.Add(this);
            if (m_IsOn) newGroup.NotifyToggleOn(this);
        }

        /// <summary>
        /// This stub ignores the event data. Unity's Toggle acts only on a left-button click.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        internal readonly List<Toggle> toggles = new List<Toggle>();

        internal bool allowSwitchOff { get { return m_AllowSwitchOff; } }

        internal bool AnyTogglesOn() { return toggles.Exists(t => t.isOn); }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in toggles.ToArray())
                if (t != toggle) t.isOn = false;
        }

        public void SetAllTogglesOff()
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (Toggle t in toggles.ToArray()) t.isOn = false;
            m_AllowSwitchOff = old;
        }
    }
}
