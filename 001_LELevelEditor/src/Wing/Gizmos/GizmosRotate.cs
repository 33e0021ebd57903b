using UnityEngine;
using Wing.Utils;

namespace Wing.Gizmos
{
    // Added to an empty GameObject, so it builds its own handles: rings "X", "Y", "Z" (radius 1,
    // each a loop of small box colliders around its axis) and a free-rotate sphere "Center" that
    // only shows while EnableFreeRotate is on. Deltas are Euler degrees in the gizmo's local axes.
    public class GizmosRotate : GizmosBase
    {
        public delegate void RotateEventHandler(float dx, float dy, float dz);
        public event RotateEventHandler OnRotate;

        private const float RingRadius = 1f;
        private const int RingSegments = 16;
        private const float RingThickness = 0.1f;
        private const float FreeRadius = 0.45f;

        private Vector3 mTotal = Vector3.zero;
        private GameObject _free;
        private bool _enableFreeRotate;

        public bool EnableFreeRotate
        {
            get { return _enableFreeRotate; }
            set
            {
                _enableFreeRotate = value;
                if (_free != null)
                {
                    _free.SetActive(value);
                }
            }
        }

        protected override void OnInit()
        {
            BuildRing("X", EGizmosAxisType.X);
            BuildRing("Y", EGizmosAxisType.Y);
            BuildRing("Z", EGizmosAxisType.Z);

            _free = new GameObject("Center");
            _free.transform.SetParent(transform, false);
            _free.AddComponent<SphereCollider>().radius = FreeRadius;
            ConstructAxis("Center", EGizmosAxisType.CENTER);
            _free.SetActive(_enableFreeRotate);
        }

        // Like the move and scale gizmos, snapping works on the running total of this drag.
        protected override void OnDragDelta(GameObject go, float dx, float dy, float dz)
        {
            var val = new Vector3(dx, dy, dz);
            var outVal = Vector3.zero;
            if (NormalSingleton<SnapFactory>.Instance.Get(ESnapType.Rotate).Snap(mTotal + val, ref outVal))
            {
                dx = outVal.x - mTotal.x;
                dy = outVal.y - mTotal.y;
                dz = outVal.z - mTotal.z;
            }

            mTotal += new Vector3(dx, dy, dz);

            base.OnDragDelta(go, dx, dy, dz);

            transform.Rotate(dx, dy, dz);
            if (OnRotate != null)
            {
                OnRotate(dx, dy, dz);
            }
        }

        protected override void OnDragEnd(GameObject go)
        {
            base.OnDragEnd(go);
            mTotal = Vector3.zero;
        }

        // Rings: the angle the mouse point on the ring's plane has turned around the axis, kept
        // continuous past +-180 from the previous value. Free handle: the mouse travel on screen as
        // arc length on the sphere (right turns about -Y, up about +X).
        protected override bool MeasureDrag(EGizmosAxisType type, Vector3 origin, Quaternion rotation, Camera cam, Vector3 previous, out Vector3 value)
        {
            value = Vector3.zero;
            if (type == EGizmosAxisType.CENTER)
            {
                Vector3 centre = cam.WorldToScreenPoint(origin);
                Vector3 edge = cam.WorldToScreenPoint(origin + cam.transform.up * (FreeRadius * transform.lossyScale.y));
                float radiusPixels = Vector3.Distance(new Vector2(centre.x, centre.y), new Vector2(edge.x, edge.y));
                if (centre.z <= 0f || radiusPixels < 1f)
                {
                    return false;
                }

                Vector3 mouse = Input.mousePosition;
                float k = Mathf.Rad2Deg / radiusPixels;
                value = new Vector3(mouse.y * k, -mouse.x * k, 0f);
                return true;
            }

            Vector3 unit = AxisVector(type);
            Vector3 axis = rotation * unit;
            Vector3 hit;
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            if (Mathf.Abs(Vector3.Dot(ray.direction, axis)) < 0.05f || !RayPlane(ray, origin, axis, out hit))
            {
                return false;
            }

            Vector3 reference = rotation * new Vector3(unit.z, unit.x, unit.y);
            float angle = Vector3.SignedAngle(reference, hit - origin, axis);
            float last = Vector3.Dot(previous, unit);
            value = unit * (last + Mathf.DeltaAngle(last, angle));
            return true;
        }

        private void BuildRing(string ringName, EGizmosAxisType type)
        {
            Vector3 unit = AxisVector(type);
            Vector3 a = new Vector3(unit.z, unit.x, unit.y);
            Vector3 b = Vector3.Cross(unit, a);
            float chord = 2f * RingRadius * Mathf.Sin(Mathf.PI / RingSegments);

            var ring = new GameObject(ringName);
            ring.transform.SetParent(transform, false);
            for (int i = 0; i < RingSegments; i++)
            {
                float t = i * 2f * Mathf.PI / RingSegments;
                var seg = new GameObject(ringName + i);
                seg.transform.SetParent(ring.transform, false);
                seg.transform.localPosition = (a * Mathf.Cos(t) + b * Mathf.Sin(t)) * RingRadius;
                seg.transform.localRotation = Quaternion.LookRotation(b * Mathf.Cos(t) - a * Mathf.Sin(t), unit);
                seg.AddComponent<BoxCollider>().size = new Vector3(RingThickness, RingThickness, chord);
            }

            ConstructAxis(ringName, type);
        }
    }
}
