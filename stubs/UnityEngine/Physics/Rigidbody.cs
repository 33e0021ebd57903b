// Stand-in for Unity's Rigidbody: velocity, forces, gravity, drag and constraints, integrated by Physics.Step each fixed step.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Each fixed step, Integrate folds the queued forces and impulses into the velocities, adds
    /// gravity, applies drag, moves and turns the transform, and then clears the queue, while a
    /// kinematic body only takes a pending MovePosition. Sleep drops the queue and both velocities
    /// at once.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        /// <summary>
        /// Only the rotation flags exist in this stub, while Unity also has FreezePosition flags,
        /// and Integrate never holds any position axis still.
        /// </summary>
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        const float MaxAngularVelocity = 7f;
        float m = 1f;
        [NonSerialized] Vector3 accel, deltaV, angAccel, angDeltaV;
        [NonSerialized] Vector3? movePosition;

        [field: NonSerialized] public Vector3 velocity { get; set; }
        [field: NonSerialized] public Vector3 angularVelocity { get; set; }
        public float mass { get => m; set => m = Math.Max(value, 1e-7f); }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: accel += force / m; break;
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: deltaV += force / m; break;
                default: deltaV += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);

        // The inertia is taken as the mass on every axis.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: angAccel += torque / m; break;
                case ForceMode.Acceleration: angAccel += torque; break;
                case ForceMode.Impulse: angDeltaV += torque / m; break;
                default: angDeltaV += torque; break;
            }
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);

        // Pushes away from the explosion (moved down by upwardsModifier), falling off linearly to zero at radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 p = position;
            float dist = (p - explosionPosition).magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 dir = (p - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            AddForce(dir * (explosionForce * scale), mode);
        }

        public void MovePosition(Vector3 position) => movePosition = position;

        // Comes to rest: velocities and the forces not yet applied are dropped.
        public void Sleep() { velocity = angularVelocity = accel = deltaV = angAccel = angDeltaV = Vector3.zero; }

        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                Vector3 v = velocity + accel * dt + deltaV;
                if (useGravity) v += Physics.gravity * dt;
                v *= 1f / (1f + drag * dt);
                Vector3 w = angularVelocity + angAccel * dt + angDeltaV;
                w = Vector3.ClampMagnitude(Freeze(w * (1f / (1f + angularDrag * dt))), MaxAngularVelocity);
                velocity = v;
                angularVelocity = w;
                transform.position = (movePosition ?? transform.position) + v * dt;
                float angle = w.magnitude * dt;
                if (angle > 0f) transform.rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, w.normalized) * transform.rotation;
            }
            else if (movePosition.HasValue)
            {
                transform.position = movePosition.Value;
            }
            movePosition = null;
            accel = deltaV = angAccel = angDeltaV = Vector3.zero;
        }

        // Zeroes the rotation axes frozen by constraints.
        Vector3 Freeze(Vector3 w)
        {
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            return w;
        }
    }
}
