// Stand-in for Unity's Camera: a fixed top-down view, 1920x1080 px, 10 px per world unit (pixel (x, y) looks down at world x/10, z/10).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal const float PixelsPerUnit = 10f;
        internal const float Height = 1000f;
        static Camera fallback;

        public int pixelWidth => 1920;
        public int pixelHeight => 1080;

        internal static void ResetState() => fallback = null;

        // The camera tagged MainCamera in the scene, else the engine's own fixed camera (in no scene).
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                    if (go.tag == "MainCamera" && !go.destroyed && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                if (Object.IsNull(fallback))
                {
                    Engine.assetDepth++;
                    try
                    {
                        var go = new GameObject("Main Camera") { tag = "MainCamera" };
                        fallback = go.AddComponent<Camera>();
                        go.transform.position = new Vector3(96f, Height, 54f);
                        go.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
                    }
                    finally { Engine.assetDepth--; }
                }
                return fallback;
            }
        }

        internal static Ray ScreenRay(Vector3 p) =>
            new Ray(new Vector3(p.x / PixelsPerUnit, Height, p.y / PixelsPerUnit), Vector3.down);

        public Ray ScreenPointToRay(Vector3 pos) => ScreenRay(pos);
    }
}
