// Stand-in for Unity's Canvas (plain: its settings; nothing is drawn).
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private Camera m_Camera;

        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
    }
}
