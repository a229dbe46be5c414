// Stand-in for UnityEngine.Camera (Unity 4): Camera.main and a real perspective/orthographic screen projection (1280x720).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();

        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public Camera() { all.Add(this); }
        internal static void ResetAll() { all.Clear(); }

        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c.destroyed);
                foreach (var c in all)
                    if (c.go != null && c.go.inScene && c.m_enabled && c.go.tag == "MainCamera" && c.go.activeInHierarchy) return c;
                return null;
            }
        }
        public static Camera[] allCameras
        {
            get { all.RemoveAll(c => c.destroyed); return all.FindAll(c => c.go != null && c.go.inScene && c.m_enabled && c.go.activeInHierarchy).ToArray(); }
        }

        float PixelX { get { return rect.x * Screen.width; } }
        float PixelY { get { return rect.y * Screen.height; } }
        public float pixelWidth { get { return rect.width * Screen.width; } }
        public float pixelHeight { get { return rect.height * Screen.height; } }
        /// <summary>
        /// aspect here is only derived from the pixel rect and cannot be assigned, whereas Unity's
        /// Camera.aspect also has a setter that overrides the ratio.
        /// </summary>
        public float aspect { get { return pixelHeight > 0 ? pixelWidth / pixelHeight : 1f; } }

        // Half the view height at distance z in front of the camera.
        float HalfHeight(float z) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Math.PI / 360.0) * z; }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = TransformMath.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            float nx = h == 0 ? 0 : local.x / (h * aspect), ny = h == 0 ? 0 : local.y / h;
            return new Vector3(PixelX + (nx + 1f) * 0.5f * pixelWidth, PixelY + (ny + 1f) * 0.5f * pixelHeight, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx = (position.x - PixelX) / pixelWidth * 2f - 1f, ny = (position.y - PixelY) / pixelHeight * 2f - 1f;
            float h = HalfHeight(position.z);
            var local = new Vector3(nx * h * aspect, ny * h, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3((s.x - PixelX) / pixelWidth, (s.y - PixelY) / pixelHeight, s.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(PixelX + position.x * pixelWidth, PixelY + position.y * pixelHeight, position.z));
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : (origin - transform.position);
            float len = (float)Math.Sqrt(dir.x * dir.x + dir.y * dir.y + dir.z * dir.z);
            if (len > 0) dir = new Vector3(dir.x / len, dir.y / len, dir.z / len);
            return new Ray(origin, dir);
        }
    }
}
