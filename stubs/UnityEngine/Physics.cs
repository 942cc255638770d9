// Stand-in for the Unity engine's physics queries and camera: box colliders, OverlapSphere and
// Raycast over them, and an orthographic camera looking along +z whose screen x and y follow the
// world's x and y.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>A box of the transform's world scale at its world position; rotation is left aside.</summary>
    public class BoxCollider : Collider
    {
        internal float[] Min => Corner(-0.5f);
        internal float[] Max => Corner(0.5f);

        float[] Corner(float side)
        {
            Vector3 corner = transform.position + transform.lossyScale * side;
            return new[] { corner.x, corner.y, corner.z };
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        static IEnumerable<BoxCollider> Colliders()
        {
            return Host.Objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<BoxCollider>()).Where(c => c.enabled);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            float[] centre = { position.x, position.y, position.z };
            return Colliders().Where(box => {
                float[] min = box.Min, max = box.Max;
                double gap = 0;
                for (int i = 0; i < 3; i++) {
                    float d = Math.Max(Math.Max(min[i] - centre[i], centre[i] - max[i]), 0);
                    gap += d * d;
                }
                return gap <= radius * radius;
            }).ToArray();
        }

        /// <summary>The nearest box the ray passes through.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (BoxCollider box in Colliders()) {
                float distance = Distance(ray, box.Min, box.Max);
                if (distance < nearest) {
                    nearest = distance;
                    hitInfo.collider = box;
                }
            }
            return hitInfo.collider != null;
        }

        static float Distance(Ray ray, float[] min, float[] max)
        {
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            // near starts at zero, so a ray that begins inside a box hits it at distance zero.
            // Unity does not detect colliders that contain the ray's origin.
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++) {
                if (direction[i] == 0) {
                    if (origin[i] < min[i] || origin[i] > max[i]) {
                        return float.MaxValue;
                    }
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : float.MaxValue;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any active camera is returned here. Unity returns the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();

        public Vector3 WorldToScreenPoint(Vector3 position) => position - transform.position;

        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position + new Vector3(position.x, position.y, 0), new Vector3(0, 0, 1));
    }
}
