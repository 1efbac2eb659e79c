// Stands in for the Unity engine's physics: raycasts against box colliders only, without rotation or scale.
using System;

namespace UnityEngine
{
    public class BoxCollider : Component
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
    }

    /// <summary>
    /// Only distance is filled in here. Unity's RaycastHit also gives the point, the normal and the
    /// collider.
    /// </summary>
    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        // the nearest box of an active object on one of the mask's layers that the ray enters within maxDistance;
        // as in Unity, a ray that starts inside a box does not hit it
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            direction.Normalize();
            foreach (var o in GameObject.all)
            {
                var box = o.GetComponent<BoxCollider>();
                if (box == null || !o.activeInHierarchy || (layerMask & 1 << o.layer) == 0) continue;
                var low = o.transform.position + box.center - box.size * .5f;
                var high = o.transform.position + box.center + box.size * .5f;
                float near = 0, far = maxDistance;
                if (Slab(origin.x, direction.x, low.x, high.x, ref near, ref far) && Slab(origin.y, direction.y, low.y, high.y, ref near, ref far)
                    && Slab(origin.z, direction.z, low.z, high.z, ref near, ref far) && near > 0 && near < hitInfo.distance)
                    hitInfo.distance = near;
            }
            return hitInfo.distance <= maxDistance;
        }

        static bool Slab(float origin, float direction, float low, float high, ref float near, ref float far)
        {
            if (direction == 0) return origin >= low && origin <= high;
            float t1 = (low - origin) / direction, t2 = (high - origin) / direction;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }
}
