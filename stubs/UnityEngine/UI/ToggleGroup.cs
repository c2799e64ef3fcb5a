// Stand-in for Unity UI's ToggleGroup (turning one toggle on turns the others off).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle)) _toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle) => _toggles.Remove(toggle);

        /// <summary>
        /// A toggle that is not in the group is accepted here; Unity throws ArgumentException for
        /// it.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in _toggles.ToArray())
            {
                if (other == toggle) continue;
                other.isOn = false;
            }
        }

        public bool AnyTogglesOn()
        {
            foreach (Toggle t in _toggles)
                if (t && t.isOn) return true;
            return false;
        }
    }
}
