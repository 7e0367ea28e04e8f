namespace DRARITEC.Unity.DebugUtils
{
    /// <summary>
    /// Settings for drawing debug shapes in the scene.
    /// </summary>
    public class DebugDraw
    {
        public enum RendererType
        {
            DEBUG,
            GIZMOS
        }

        private static DebugDraw _instance;

        public static DebugDraw Instance
        {
            get { return _instance ?? (_instance = new DebugDraw()); }
        }

        public RendererType Renderer { get; private set; }

        /// <summary>
        /// Whether shapes are hidden behind scene geometry.
        /// </summary>
        public bool DepthTest { get; set; }

        /// <summary>
        /// Seconds a shape stays visible.
        /// </summary>
        public float Duration { get; set; }

        public void SetRendererType(RendererType type)
        {
            Renderer = type;
        }
    }
}
