using UnityEngine;

namespace Wing.Gizmos
{
    // Sample casts its dropdown index to this, so the order is the dropdown's order.
    public enum EGizmosType
    {
        Move,
        Scale,
        Rotate
    }

    // X/Y/Z drag along (or, for rotation, around) one axis; LockX/Y/Z drag in the plane that keeps
    // that axis fixed; CENTER is the uniform (scale) or free (rotate) handle.
    public enum EGizmosAxisType
    {
        X,
        Y,
        Z,
        LockX,
        LockY,
        LockZ,
        CENTER
    }

    public enum ESnapType
    {
        Move,
        Scale,
        Rotate,
        Angle,
        Grid
    }

    public interface ISnap
    {
        bool Enable { get; set; }
        float Precision { get; set; }
        bool Snap(Vector3 inVal, ref Vector3 outVal, bool force = false);
    }
}
