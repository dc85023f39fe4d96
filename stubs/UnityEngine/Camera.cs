// Stand-in for Unity's UnityEngine.Camera: an orthographic view that keeps its settings; renders nothing.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public Camera()
        {
            Live<Camera>.Add(this);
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
