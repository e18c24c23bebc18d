// Stand-in for Unity's Camera (UnityEngine): a 1080x1920 screen and one projection shared by WorldToScreenPoint,
// ScreenToWorldPoint and ScreenPointToRay: perspective (vertical field of view 60 degrees), or orthographic
// (orthographicSize world units from the centre to the top). Screen z is the depth in world units along the
// camera's forward.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        const float ScreenWidth = 1080f, ScreenHeight = 1920f, FieldOfView = 60f;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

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
            float k = ScreenHeight * 0.5f / ((orthographic ? 1f : z) * Extent);
            return new Vector3(ScreenWidth * 0.5f + Vector3.Dot(d, t.right) * k, ScreenHeight * 0.5f + Vector3.Dot(d, t.up) * k, z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            if (orthographic) return t.position + Across(position) + t.forward * position.z;
            return t.position + (t.forward + Across(position)) * position.z;
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            if (orthographic) return new Ray(transform.position + Across(pos), transform.forward);
            return new Ray(transform.position, transform.forward + Across(pos));
        }

        // Half the screen height in world units: at one unit of depth, or the orthographic size.
        float Extent { get { return orthographic ? orthographicSize : TanHalf; } }

        // The world offset of a screen point from the screen's centre, at one unit of depth when perspective.
        Vector3 Across(Vector3 screen)
        {
            Transform t = transform;
            float k = Extent / (ScreenHeight * 0.5f);
            return t.right * ((screen.x - ScreenWidth * 0.5f) * k) + t.up * ((screen.y - ScreenHeight * 0.5f) * k);
        }
    }
}
