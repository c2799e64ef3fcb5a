// Stand-in for Unity UI's Selectable (plain: interactable).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>
        /// Only the flag; Unity also checks parent CanvasGroups.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;
    }
}
