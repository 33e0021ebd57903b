using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wing.Gizmos
{
    // A handle set picked with the mouse: a left press on one of the registered colliders (layer
    // "Gizmos", through Camera.main) starts a drag of it; while the button is held, the mouse is
    // measured against the gizmo's pose at the press and every change comes in through OnDragDelta
    // in the gizmo's local axes; the release (or disabling the gizmo) ends it with OnDragEnd.
    public abstract class GizmosBase : MonoBehaviour
    {
        private const float PickDistance = 1000f;

        protected Dictionary<GameObject, EGizmosAxisType> _axisMap = new Dictionary<GameObject, EGizmosAxisType>();

        private bool _dragging;
        private GameObject _dragObject;
        private EGizmosAxisType _dragType;
        private Vector3 _dragOrigin;
        private Quaternion _dragRotation;
        private Vector3 _dragStart;
        private Vector3 _dragLast;
        private Vector3 _dragApplied;

        private void Awake()
        {
            OnInit();
        }

        // Each gizmo registers its handles here, through ConstructAxis.
        protected abstract void OnInit();

        // Registers every collider under the named child (the child included) as a handle of type t
        // and puts it on the "Gizmos" layer that picking looks at.
        protected void ConstructAxis(string childName, EGizmosAxisType t)
        {
            Transform axis = transform.Find(childName);
            if (axis == null)
            {
                Debug.LogWarning(name + ": gizmo axis '" + childName + "' not found");
                return;
            }

            int layer = LayerMask.NameToLayer("Gizmos");
            foreach (Collider c in axis.GetComponentsInChildren<Collider>(true))
            {
                _axisMap[c.gameObject] = t;
                if (layer >= 0)
                {
                    c.gameObject.layer = layer;
                }
            }
        }

        // Called with the part of the mouse movement not applied yet; an override passes on what it
        // actually applied (after snapping), and the rest is carried into the next frame.
        protected virtual void OnDragDelta(GameObject go, float dx, float dy, float dz)
        {
            _dragApplied += new Vector3(dx, dy, dz);
        }

        protected virtual void OnDragEnd(GameObject go)
        {
            _dragging = false;
            _dragObject = null;
            _dragApplied = Vector3.zero;
        }

        // Gizmo scale for a camera distance, so the handles keep about the same size on screen.
        protected virtual float ComputeScaleFactor(float distance)
        {
            return Mathf.Max(0.1f, distance * 0.1f);
        }

        // Where the mouse ray puts the dragged handle, in the drag-start local axes (absolute; the
        // value at the press is subtracted). previous is the last value returned (zero at the press).
        // False when it can't be measured this frame (ray parallel to the axis or plane).
        protected virtual bool MeasureDrag(EGizmosAxisType type, Vector3 origin, Quaternion rotation, Camera cam, Vector3 previous, out Vector3 value)
        {
            value = Vector3.zero;
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            switch (type)
            {
                case EGizmosAxisType.X:
                case EGizmosAxisType.Y:
                case EGizmosAxisType.Z:
                {
                    Vector3 unit = AxisVector(type);
                    Vector3 axis = rotation * unit;
                    float b = Vector3.Dot(axis, ray.direction);
                    float denom = 1f - b * b;
                    if (denom < 1e-4f)
                    {
                        return false;
                    }

                    // Point on the axis line closest to the mouse ray.
                    Vector3 w = origin - ray.origin;
                    float s = (b * Vector3.Dot(ray.direction, w) - Vector3.Dot(axis, w)) / denom;
                    value = unit * s;
                    return true;
                }
                case EGizmosAxisType.LockX:
                case EGizmosAxisType.LockY:
                case EGizmosAxisType.LockZ:
                {
                    Vector3 unit = AxisVector(type);
                    Vector3 hit;
                    if (!RayPlane(ray, origin, rotation * unit, out hit))
                    {
                        return false;
                    }

                    Vector3 local = Quaternion.Inverse(rotation) * (hit - origin);
                    value = local - Vector3.Scale(local, unit);
                    return true;
                }
                default:
                {
                    // Uniform: the mouse travel along the screen diagonal (right/up grows), in world
                    // units at the gizmo's depth.
                    float perPixel = WorldPerPixel(cam, origin);
                    if (perPixel <= 0f)
                    {
                        return false;
                    }

                    Vector3 mouse = Input.mousePosition;
                    float u = (mouse.x + mouse.y) * 0.70710678f * perPixel;
                    value = new Vector3(u, u, u);
                    return true;
                }
            }
        }

        protected static Vector3 AxisVector(EGizmosAxisType type)
        {
            switch (type)
            {
                case EGizmosAxisType.X:
                case EGizmosAxisType.LockX:
                    return Vector3.right;
                case EGizmosAxisType.Y:
                case EGizmosAxisType.LockY:
                    return Vector3.up;
                case EGizmosAxisType.Z:
                case EGizmosAxisType.LockZ:
                    return Vector3.forward;
                default:
                    return Vector3.one;
            }
        }

        protected static bool RayPlane(Ray ray, Vector3 point, Vector3 normal, out Vector3 hit)
        {
            hit = Vector3.zero;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-3f)
            {
                return false;
            }

            float t = Vector3.Dot(point - ray.origin, normal) / denom;
            if (t < 0f)
            {
                return false;
            }

            hit = ray.origin + ray.direction * t;
            return true;
        }

        // Length of one screen pixel in world units at the depth of point (0 when behind the camera).
        protected static float WorldPerPixel(Camera cam, Vector3 point)
        {
            float depth = Vector3.Dot(point - cam.transform.position, cam.transform.forward);
            if (depth <= 0f)
            {
                return 0f;
            }

            Vector3 a = cam.ScreenToWorldPoint(new Vector3(0f, 0f, depth));
            Vector3 b = cam.ScreenToWorldPoint(new Vector3(1f, 0f, depth));
            return Vector3.Distance(a, b);
        }

        private void Update()
        {
            Camera cam = Camera.main;
            if (cam == null)
            {
                return;
            }

            transform.localScale = Vector3.one * ComputeScaleFactor(Vector3.Distance(cam.transform.position, transform.position));

            if (!_dragging)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    BeginDrag(cam);
                }

                return;
            }

            if (!Input.GetMouseButton(0) || _dragObject == null)
            {
                OnDragEnd(_dragObject);
                return;
            }

            Vector3 value;
            if (!MeasureDrag(_dragType, _dragOrigin, _dragRotation, cam, _dragLast, out value))
            {
                return;
            }

            _dragLast = value;
            Vector3 delta = value - _dragStart - _dragApplied;
            if (delta.sqrMagnitude > 1e-12f)
            {
                OnDragDelta(_dragObject, delta.x, delta.y, delta.z);
            }
        }

        private void OnDisable()
        {
            if (_dragging)
            {
                OnDragEnd(_dragObject);
            }
        }

        private void BeginDrag(Camera cam)
        {
            int layer = LayerMask.NameToLayer("Gizmos");
            RaycastHit hit;
            if (!Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, PickDistance, 1 << layer))
            {
                return;
            }

            GameObject go = hit.collider.gameObject;
            EGizmosAxisType type;
            if (!_axisMap.TryGetValue(go, out type))
            {
                return;
            }

            Vector3 start;
            if (!MeasureDrag(type, transform.position, transform.rotation, cam, Vector3.zero, out start))
            {
                return;
            }

            _dragging = true;
            _dragObject = go;
            _dragType = type;
            _dragOrigin = transform.position;
            _dragRotation = transform.rotation;
            _dragStart = start;
            _dragLast = start;
            _dragApplied = Vector3.zero;
        }
    }
}
