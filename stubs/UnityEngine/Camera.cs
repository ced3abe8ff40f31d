// Stand-in for UnityEngine's Camera: Camera.main (first active, enabled camera tagged
// "MainCamera"), Camera.current while RenderFrame sends OnWillRenderObject, the field of view and
// a perspective WorldToScreenPoint over the whole Screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1 }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();

        static Camera() { Engine.Resetting += () => all.Clear(); }
        public Camera() { all.Add(this); }

        public float fieldOfView { get; set; } = 60f;
        public DepthTextureMode depthTextureMode { get; set; }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        static List<Camera> Active()
        {
            all.RemoveAll(c => c == null);
            return all.FindAll(c => c.enabled && c.gameObject.activeInHierarchy);
        }

        public static Camera main {
            get {
                foreach (Camera c in Active())
                    if (c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        // Set only while RenderFrame renders this camera.
        public static Camera current { get; private set; }

        // Pixels from the bottom left; z is the distance in front of the camera (negative behind).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float w = pixelWidth, h = pixelHeight;
            float depth = Math.Abs(p.z) < 1e-6f ? (p.z < 0f ? -1e-6f : 1e-6f) : p.z;
            float f = (h * 0.5f) / (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            return new Vector3(w * 0.5f + p.x * f / depth, h * 0.5f + p.y * f / depth, p.z);
        }

        // One rendered frame, in which each active camera sends OnWillRenderObject to
        // the objects of the enabled renderers on active objects. Engine.Step calls it each frame;
        // the objects without the method are left out once, not asked per camera.
        internal static void RenderFrame()
        {
            List<Camera> cameras = Active();
            if (cameras.Count == 0) return;
            List<Renderer> receivers = Renderer.Visible().FindAll(r => Engine.Receives(r.gameObject, "OnWillRenderObject"));
            foreach (Camera cam in cameras) {
                current = cam;
                try {
                    foreach (Renderer r in receivers)
                        r.gameObject.SendMessage("OnWillRenderObject", SendMessageOptions.DontRequireReceiver);
                } finally {
                    current = null;
                }
            }
        }
    }
}
