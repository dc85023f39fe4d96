// Stand-in for Unity's UnityEngine.Camera: an orthographic view looking along +z; converts between screen (Screen.width/height) and world points and keeps its settings; renders nothing.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public Camera()
        {
            Live<Camera>.Add(this);
        }

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in Live<Camera>.All())
                {
                    if (camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == "MainCamera")
                        return camera;
                }
                return null;
            }
        }

        /// <summary>Half the view's height in world units.</summary>
        public float orthographicSize { get; set; } = 5f;

        public int cullingMask { get; set; } = -1;

        public RenderTexture targetTexture { get; set; }

        /// <summary>World units per screen pixel.</summary>
        private float UnitsPerPixel
        {
            get { return Screen.height > 0 ? 2f * orthographicSize / Screen.height : 0f; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(eye.x + (position.x - Screen.width * 0.5f) * k,
                eye.y + (position.y - Screen.height * 0.5f) * k,
                eye.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            float k = UnitsPerPixel;
            if (k == 0f)
                return new Vector3(0f, 0f, position.z - eye.z);
            return new Vector3((position.x - eye.x) / k + Screen.width * 0.5f,
                (position.y - eye.y) / k + Screen.height * 0.5f,
                position.z - eye.z);
        }

        /// <summary>Renders one frame (into targetTexture if set); nothing is drawn here.</summary>
        public void Render()
        {
        }
    }
}
