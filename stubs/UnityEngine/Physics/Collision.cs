// Stand-in for Unity's RaycastHit, Collision and QueryTriggerInteraction: plain holders filled by Physics.
namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform
        {
            get
            {
                Rigidbody rb = collider != null ? collider.attachedRigidbody : null;
                return rb != null ? rb.transform : collider != null ? collider.transform : null;
            }
        }
    }

    public class Collision
    {
        readonly Collider collider;
        readonly Rigidbody rigidbody;

        internal Collision(Collider other)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
        }

        /// <summary>
        /// Unlike Unity's Collision, this stub exposes only gameObject.
        /// </summary>
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    }
}
