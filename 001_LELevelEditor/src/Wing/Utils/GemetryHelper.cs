using System;
using UnityEngine;

namespace Wing.Utils
{
    public static class GemetryHelper
    {
        // Heading of to relative to from around the Y axis, in degrees (-180..180], so that
        // Quaternion.Euler(0, VectorAngle(Vector3.right, v), 0) * Vector3.right points along v.
        public static float VectorAngle(Vector3 from, Vector3 to)
        {
            return Mathf.DeltaAngle(Heading(from), Heading(to));
        }

        // Nearest multiple of step (halves round away from zero). A step that is not above zero
        // leaves the value as it is.
        public static float ValueMod(float v, float step)
        {
            if (!(step > 0f) || float.IsInfinity(step))
            {
                return v;
            }

            return (float)Math.Round(v / step, MidpointRounding.AwayFromZero) * step;
        }

        public static Vector3 Vector3Mod(Vector3 v, float step)
        {
            return new Vector3(ValueMod(v.x, step), ValueMod(v.y, step), ValueMod(v.z, step));
        }

        private static float Heading(Vector3 v)
        {
            return Mathf.Atan2(-v.z, v.x) * Mathf.Rad2Deg;
        }
    }
}
