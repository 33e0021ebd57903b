// Stand-in for Unity's Physics: gravity, ray and sphere queries against collider AABBs, and the fixed step (bodies, triggers, collisions).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        const float ContactOffset = 0.01f;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>
        /// Results come back sorted by distance here, whereas Unity's RaycastAll promises no order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> found = new List<Collider>();
            // Overlap is judged against the collider's world AABB, so rotated boxes, spheres and
            // capsules can be reported where Unity, which tests the real shape, would not report
            // them.
            foreach (Collider c in Live())
                if (Accepts(c, layerMask, queryTriggerInteraction) && (ClosestOnBox(c.bounds, position) - position).sqrMagnitude <= radius * radius)
                    found.Add(c);
            return found.ToArray();
        }

        // Hits sorted by distance. A ray starting inside a collider does not hit it, and a zero direction hits nothing.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f) return hits;
            Vector3 dir = direction.normalized;
            foreach (Collider c in Live())
            {
                // Rays are tested against each collider's world AABB rather than its real shape as
                // in Unity, so a ray can hit the empty corners around a sphere, capsule or rotated
                // box.
                if (!Accepts(c, layerMask, q) || !RayBox(origin, dir, c.bounds, out float t) || t > maxDistance) continue;
                RaycastHit h = new RaycastHit();
                h.point = origin + dir * t;
                h.distance = t;
                h.collider = c;
                hits.Add(h);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if (((1 << c.gameObject.layer) & layerMask) == 0) return false;
            return !c.isTrigger || q != QueryTriggerInteraction.Ignore;
        }

        static List<Collider> Live()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
            return list;
        }

        // Slab test; t is the entry distance.
        static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float t)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector3 min = b.min, max = b.max;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            t = tMin;
            return tMin >= 0f && tMin <= tMax;
        }

        static Vector3 ClosestOnBox(Bounds b, Vector3 p) => Vector3.Min(Vector3.Max(p, b.min), b.max);

        // ---- fixed step ----

        sealed class Contact
        {
            public Collider a, b;
            public bool trigger;
            public Collision ab, ba;
        }

        static Dictionary<(Collider, Collider, bool), Contact> previous = new Dictionary<(Collider, Collider, bool), Contact>();

        internal static void Reset()
        {
            previous.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                if (body != null && body.gameObject.activeInHierarchy) body.Integrate(dt);

            List<Collider> cols = Live();
            int count = cols.Count;
            Bounds[] boxes = new Bounds[count];
            Rigidbody[] bodies = new Rigidbody[count];
            for (int i = 0; i < count; i++)
            {
                boxes[i] = cols[i].bounds;
                bodies[i] = cols[i].attachedRigidbody;
            }

            Dictionary<(Collider, Collider, bool), Contact> now = new Dictionary<(Collider, Collider, bool), Contact>();
            for (int i = 0; i < count; i++)
                for (int j = i + 1; j < count; j++)
                {
                    int x = i, y = j;
                    if (cols[x].GetInstanceID() > cols[y].GetInstanceID()) { x = j; y = i; }
                    Collider a = cols[x], b = cols[y];
                    Rigidbody ra = bodies[x], rb = bodies[y];
                    if (a.gameObject == b.gameObject || (ra != null && ra == rb)) continue;
                    // As in Unity, a concave mesh can't be a trigger: it takes part in no contact.
                    if (a is MeshCollider { convex: false, isTrigger: true } || b is MeshCollider { convex: false, isTrigger: true }) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Unity's rule: triggers need a Rigidbody on either side, collisions a non-kinematic one.
                    if (trigger ? ra == null && rb == null : !Dynamic(ra) && !Dynamic(rb)) continue;
                    if (!Touching(boxes[x], boxes[y], trigger ? 0f : ContactOffset)) continue;
                    Contact c = new Contact { a = a, b = b, trigger = trigger };
                    if (!trigger) Resolve(c, x, y, boxes, bodies);
                    now[(a, b, trigger)] = c;
                }

            foreach (var pair in previous)
            {
                Contact c = pair.Value;
                // As in Unity, a collider destroyed, disabled or deactivated while touching gets no Exit.
                if (now.ContainsKey(pair.Key) || !Alive(c.a) || !Alive(c.b)) continue;
                Notify(c, c.trigger ? "OnTriggerExit" : "OnCollisionExit");
            }
            foreach (var pair in now)
                Notify(pair.Value, (pair.Value.trigger ? "OnTrigger" : "OnCollision") + (previous.ContainsKey(pair.Key) ? "Stay" : "Enter"));
            previous = now;
        }

        static bool Dynamic(Rigidbody rb) => rb != null && !rb.isKinematic;

        static bool Alive(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        static bool Touching(Bounds a, Bounds b, float margin)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            for (int i = 0; i < 3; i++)
                if (amin[i] > bmax[i] + margin || bmin[i] > amax[i] + margin) return false;
            return true;
        }

        // Pushes the dynamic side(s) out along the axis of least penetration and removes their velocity into the other.
        static void Resolve(Contact c, int x, int y, Bounds[] boxes, Rigidbody[] bodies)
        {
            // Unlike Unity's solver, contacts are resolved on AABBs with only a positional push
            // and the removal of inward velocity, with no bounce, no friction and no change to
            // rotation.
            Bounds ba = boxes[x], bb = boxes[y];
            Rigidbody ra = bodies[x], rb = bodies[y];
            int axis = 0;
            float depth = float.PositiveInfinity;
            Vector3 amin = ba.min, amax = ba.max, bmin = bb.min, bmax = bb.max;
            for (int i = 0; i < 3; i++)
            {
                // The depth is how far one must move to clear the other, not the overlap's width.
                float d = Math.Min(amax[i] - bmin[i], bmax[i] - amin[i]);
                if (d < depth) { depth = d; axis = i; }
            }
            Vector3 n = Vector3.zero;
            n[axis] = ba.center[axis] >= bb.center[axis] ? 1f : -1f;

            c.ab = new Collision(c.b);
            c.ba = new Collision(c.a);

            if (depth <= 0f) return;
            bool da = Dynamic(ra), db = Dynamic(rb);
            if (da) Push(ra, n, depth * (db ? 0.5f : 1f), boxes, bodies);
            if (db) Push(rb, -n, depth * (da ? 0.5f : 1f), boxes, bodies);
        }

        static void Push(Rigidbody body, Vector3 n, float distance, Bounds[] boxes, Rigidbody[] bodies)
        {
            Vector3 shift = n * distance;
            body.transform.position += shift;
            float into = Vector3.Dot(body.velocity, n);
            if (into < 0f) body.velocity -= n * into;
            for (int k = 0; k < boxes.Length; k++)
                if (bodies[k] == body) boxes[k].center += shift;
        }

        // Collision and trigger messages reach every MonoBehaviour (disabled ones too, as in Unity) on the
        // collider's object and on its Rigidbody's object.
        static void Notify(Contact c, string message)
        {
            bool trigger = c.trigger;
            Send(c.a, message, trigger ? c.b : (object)c.ab);
            Send(c.b, message, trigger ? c.a : (object)c.ba);
        }

        static void Send(Collider self, string message, object arg)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            SendTo(go, message, arg);
            if (rb != null && rb.gameObject != go) SendTo(rb.gameObject, message, arg);
        }

        static void SendTo(GameObject go, string message, object arg)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                if (mb != null) EngineLoop.Call(mb, message, arg);
        }
    }
}
