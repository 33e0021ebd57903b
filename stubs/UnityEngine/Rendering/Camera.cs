// Stand-in for Unity's Camera: view settings and real perspective projection from the transform and screen size; nothing is drawn.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Nothing = 4 }
    public enum DepthTextureMode { Depth = 1 }

    public sealed class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
        public static CameraCallback onPostRender;

        // The engine's default view; nothing changes it here.
        const float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public RenderTexture targetTexture { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public DepthTextureMode depthTextureMode { get; set; }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled && go.activeInHierarchy) return cam;
                }
                return null;
            }
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        // Half extents of the view at distance 1.
        Vector2 HalfView()
        {
            float t = (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            return new Vector2(t * aspect, t);
        }

        Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * local;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = ToLocal(position);
            Vector2 h = HalfView();
            return new Vector3((l.x / (h.x * l.z) + 1f) * 0.5f, (l.y / (h.y * l.z) + 1f) * 0.5f, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 h = HalfView();
            float nx = position.x / pixelWidth * 2f - 1f, ny = position.y / pixelHeight * 2f - 1f, z = position.z;
            return ToWorld(new Vector3(nx * h.x * z, ny * h.y * z, z));
        }

        // Starts on the near plane and goes through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector2 h = HalfView();
            float nx = position.x / pixelWidth * 2f - 1f, ny = position.y / pixelHeight * 2f - 1f;
            var dir = new Vector3(nx * h.x, ny * h.y, 1f);
            return new Ray(ToWorld(dir * nearClipPlane), transform.rotation * dir);
        }

        // Nothing is drawn; a render still reports itself to the post-render callbacks.
        public void Render() => onPostRender?.Invoke(this);

        // Extra (engine side): one render of every enabled camera, for a loop that wants the post-render callbacks each frame.
        internal static void RenderAll()
        {
            foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                if (cam.enabled && cam.gameObject.activeInHierarchy) cam.Render();
        }

        // The box is outside the view when all its corners lie outside one side of the view volume.
        internal bool Sees(Bounds b)
        {
            Vector2 h = HalfView();
            var c = new Vector3[8];
            for (int i = 0; i < 8; i++)
                c[i] = ToLocal(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
            for (int side = 0; side < 6; side++)
            {
                bool allOut = true;
                foreach (Vector3 p in c)
                {
                    float sx = h.x * p.z, sy = h.y * p.z;
                    bool inside = side switch
                    {
                        0 => p.z >= nearClipPlane,
                        1 => p.z <= farClipPlane,
                        2 => p.x >= -sx,
                        3 => p.x <= sx,
                        4 => p.y >= -sy,
                        _ => p.y <= sy,
                    };
                    if (inside) { allOut = false; break; }
                }
                if (allOut) return false;
            }
            return true;
        }

        internal static bool AnySees(Bounds b, int layer)
        {
            foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                if (cam.enabled && cam.gameObject.activeInHierarchy && (cam.cullingMask & (1 << layer)) != 0 && cam.Sees(b)) return true;
            return false;
        }
    }
}
