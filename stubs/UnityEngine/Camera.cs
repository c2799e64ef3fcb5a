// Stand-in for Unity's Camera (a plain orthographic mapping between world and a 768x1024 screen).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // The first enabled camera tagged MainCamera; one is made (at 0,0,-10) when there is none.
        public static Camera main
        {
            // Unity returns null here when no enabled camera is tagged MainCamera, instead of
            // creating one.
            get
            {
                foreach (Object o in EngineLoop.FindAll(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.tag == "MainCamera") return c;
                }
                GameObject go = new GameObject("Main Camera");
                go.tag = "MainCamera";
                go.transform.position = new Vector3(0f, 0f, -10f);
                return go.AddComponent<Camera>();
            }
        }

        /// <summary>
        /// The projection is always orthographic over the full screen in this stub; Unity uses the
        /// camera's projection mode and viewport rect.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            float h = m_OrthographicSize * 2f, w = h * aspect;
            return new Vector3((p.x / w + 0.5f) * pixelWidth, (p.y / h + 0.5f) * pixelHeight, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = m_OrthographicSize * 2f, w = h * aspect;
            return transform.TransformPoint(new Vector3((position.x / pixelWidth - 0.5f) * w, (position.y / pixelHeight - 0.5f) * h, position.z));
        }
    }
}
