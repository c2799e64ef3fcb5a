// Stand-in for Unity's Collider2D and BoxCollider2D (plain: no physics; the host sends trigger messages).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;

        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size { get => m_Size; set => m_Size = value; }
    }
}
