// Stand-in for the Unity engine (not Unity's code): bodies, colliders and the box query src/ uses.
// Nothing moves by itself; the host says what touches what.
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        public RigidbodyInterpolation interpolation;
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class Collision
    {
        public GameObject gameObject;
        public Collider collider;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        // The colliders of active objects whose position lies inside the turned box. src/ passes a
        // distance of 0, so the sweep along direction is left out.
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance)
        {
            var inverse = Quaternion.Inverse(orientation);
            return Object.FindObjectsOfType<Collider>()
                .Where(c =>
                {
                    var p = inverse * (c.transform.position - center);
                    return System.Math.Abs(p.x) <= halfExtents.x && System.Math.Abs(p.y) <= halfExtents.y && System.Math.Abs(p.z) <= halfExtents.z;
                })
                .Select(c => new RaycastHit { collider = c }).ToArray();
        }
    }
}
