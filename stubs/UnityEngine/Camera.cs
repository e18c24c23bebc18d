// Stand-in for Unity's Camera (UnityEngine): one fixed perspective projection (vertical field of view 60
// degrees, a 1080x1920 screen) shared by WorldToScreenPoint, ScreenToWorldPoint and ScreenPointToRay.
// Screen z is the depth in world units along the camera's forward.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        const float ScreenWidth = 1080f, ScreenHeight = 1920f, FieldOfView = 60f;

        // The first enabled camera on an active object.
        public static Camera main
        {
            get
            {
                foreach (var c in EngineLoop.Live<Camera>())
                {
                    if (c.enabled) return c;
                }
                return null;
            }
        }

        // Half the screen height, in world units per unit of depth.
        static float TanHalf { get { return (float)Math.Tan(FieldOfView * 0.5 * Math.PI / 180.0); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            float z = Vector3.Dot(d, t.forward);
            float k = ScreenHeight * 0.5f / (z * TanHalf);
            return new Vector3(ScreenWidth * 0.5f + Vector3.Dot(d, t.right) * k, ScreenHeight * 0.5f + Vector3.Dot(d, t.up) * k, z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            return t.position + ViewDirection(position) * position.z;
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(transform.position, ViewDirection(pos));
        }

        // The world direction through a screen point, scaled to one unit of depth.
        Vector3 ViewDirection(Vector3 screen)
        {
            Transform t = transform;
            float k = TanHalf / (ScreenHeight * 0.5f);
            return t.forward + t.right * ((screen.x - ScreenWidth * 0.5f) * k) + t.up * ((screen.y - ScreenHeight * 0.5f) * k);
        }
    }
}
