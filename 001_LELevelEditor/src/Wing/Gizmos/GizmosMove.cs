/*
 * Moves its own transform along the dragged axis and forwards each applied step to OnMove
 * listeners. It snaps the running total of the drag rather than single steps. OnMoveEnd marks the
 * end of a drag or of a programmatic move.
 */
using System;
using UnityEngine;
using Wing.Utils;

namespace Wing.Gizmos
{
    public class GizmosMove : GizmosBase
    {
        public delegate void MoveEventHandler(float dx, float dy, float dz);
        public event MoveEventHandler OnMove;

        public event Action OnMoveEnd;

        /// <summary>
        /// Holds the sum of every applied drag step, and the move snap tests this total.
        /// </summary>
        private Vector3 mTotal = Vector3.zero;

        protected override void OnInit()
        {
            ConstructAxis("X", EGizmosAxisType.X);
            ConstructAxis("Y", EGizmosAxisType.Y);
            ConstructAxis("Z", EGizmosAxisType.Z);
            ConstructAxis("LockX", EGizmosAxisType.LockX);
            ConstructAxis("LockY", EGizmosAxisType.LockY);
            ConstructAxis("LockZ", EGizmosAxisType.LockZ);
        }

        protected override void OnDragDelta(GameObject go, float dx, float dy, float dz)
        {
            var val = new Vector3(dx, dy, dz);
            var outVal = Vector3.zero;
            if (NormalSingleton<SnapFactory>.Instance.Get(ESnapType.Move).Snap(mTotal + val, ref outVal))
            {
                // The step is rewritten so that mTotal lands exactly on the snapped value. For
                // example, a total of (2,0,0) snapped to (3,0,0) gives dx = 1.
                dx = outVal.x - mTotal.x;
                dy = outVal.y - mTotal.y;
                dz = outVal.z - mTotal.z;
            }

            mTotal += new Vector3(dx, dy, dz);

            base.OnDragDelta(go, dx, dy, dz);

            transform.Translate(dx, dy, dz);
            if (OnMove != null)
            {
                OnMove(dx, dy, dz);
            }

        }

        /// <summary>
        /// Translates without snapping and leaves mTotal unchanged, then fires both events at once
        /// as one complete move.
        /// </summary>
        public void Move(float dx, float dy, float dz)
        {
            transform.Translate(dx, dy, dz);
            if (OnMove != null)
            {
                OnMove(dx, dy, dz);
            }
            
            if (OnMoveEnd != null)
            {
                OnMoveEnd();
            }
        }

        protected override void OnDragEnd(GameObject go)
        {
            base.OnDragEnd(go);
            if (OnMoveEnd != null)
            {
                OnMoveEnd();
            }
        }

    }
}
