// Stand-in for Unity's Input (plain: only the mouse, which a test sets through SetMouse).
namespace UnityEngine
{
    public static class Input
    {
        private static bool _held, _pendingDown, _pendingUp, _down, _up;
        private static Vector3 _position;

        public static Vector3 mousePosition => _position;
        public static bool GetMouseButton(int button) => button == 0 && _held;
        public static bool GetMouseButtonDown(int button) => button == 0 && _down;
        public static bool GetMouseButtonUp(int button) => button == 0 && _up;

        // Stand-in hook: press or release the left button at a screen position.
        public static void SetMouse(bool held, Vector3 position)
        {
            _position = position;
            if (held == _held) return;
            _held = held;
            if (held) _pendingDown = true; else _pendingUp = true;
        }

        // A press or release shows in the first frame after it.
        internal static void BeginFrame()
        {
            _down = _pendingDown; _up = _pendingUp;
            _pendingDown = _pendingUp = false;
        }

        internal static void Reset()
        {
            _held = _pendingDown = _pendingUp = _down = _up = false;
            _position = Vector3.zero;
        }
    }
}
