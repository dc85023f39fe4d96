// Stand-in for Unity's UnityEngine.Camera: an orthographic view that keeps its settings; renders nothing.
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

        /// <summary>Renders one frame (into targetTexture if set); nothing is drawn here.</summary>
        public void Render()
        {
        }
    }
}
