// Stand-in for Unity's Sprite (a texture area; nothing is drawn).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect;
        private Vector2 _pivot;
        private float _pixelsPerUnit;

        private Sprite() { }

        public Texture2D texture => _texture;
        public Rect rect => _rect;
        public Vector2 pivot => _pivot;   // in pixels, as Unity's
        public float pixelsPerUnit => _pixelsPerUnit;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // Any rect is taken unchecked, unlike Unity, which rejects a rect lying outside the
            // texture.
            return new Sprite
            {
                _texture = texture, _rect = rect, _pixelsPerUnit = pixelsPerUnit,
                _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                _name = texture ? texture.name : ""
            };
        }
    }
}
