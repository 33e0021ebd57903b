/*
 * Stretches the dragged axis handle to show a scale drag, snapping the running total and
 * forwarding each step to OnScale. Dragging the center handle stretches all three axes together.
 * When the drag ends the handles spring back to their starting length, OnScaleEnd fires and the
 * total is cleared, so each drag is measured from zero. Scale() only raises the events and leaves
 * the handles as they are.
 */
using System;
using UnityEngine;
using Wing.Utils;

namespace Wing.Gizmos
{
    public class GizmosScale : GizmosBase
    {
        public delegate void ScaleEventHandler(float dx, float dy, float dz);
        public event ScaleEventHandler OnScale;

        public event Action OnScaleEnd;

        private Vector3 mTotal = Vector3.zero;

        private Transform _X;
        private Transform _Y;
        private Transform _Z;
        private float originOffset; // 可视的Cube初始设置位置和起始的旋转轴点保持了一定的位置偏差，所以设置当前值可以解决patch.

        protected override void OnInit()
        {
            ConstructAxis("X", EGizmosAxisType.X);
            ConstructAxis("Y", EGizmosAxisType.Y);
            ConstructAxis("Z", EGizmosAxisType.Z);
            ConstructAxis("Center", EGizmosAxisType.CENTER);

            // These are cached so the center handle can resize every axis. OnInit needs children
            // named X, Y and Z, and X needs a Cube child for originOffset.
            _X = transform.Find("X");
            _Y = transform.Find("Y");
            _Z = transform.Find("Z");

            originOffset = _X.Find("Cube").transform.localPosition.z;
        }

        protected override void OnDragDelta(GameObject go, float dx, float dy, float dz)
        {
            var val = new Vector3(dx, dy, dz);
            var outVal = Vector3.zero;
            if (NormalSingleton<SnapFactory>.Instance.Get(ESnapType.Scale).Snap(mTotal + val, ref outVal))
            {
                dx = outVal.x - mTotal.x;
                dy = outVal.y - mTotal.y;
                dz = outVal.z - mTotal.z;
            }

            mTotal += new Vector3(dx, dy, dz);

            base.OnDragDelta(go, dx, dy, dz);

            // Delta mode adds the step to the handle's current length, so the handle follows the
            // snapped running total.
            SetLengthOfAxis(go, dx, dy, dz, true);

            if (OnScale != null)
            {
                OnScale(dx, dy, dz);
            }
        }

        public void Scale(float dx, float dy, float dz)
        {
            if (OnScale != null)
            {
                OnScale(dx, dy, dz);
            }

            if (OnScaleEnd != null)
            {
                OnScaleEnd();
            }
        }

        protected override void OnDragEnd(GameObject go)
        {
            base.OnDragEnd(go);
            // 回弹大小到原始显示，重新从交互面板scale
            SetLengthOfAxis(go, originOffset, originOffset, originOffset, false);

            if (OnScaleEnd != null)
            {
                OnScaleEnd();
            }

            mTotal = Vector3.zero;
        }

        /// <summary>
        /// Grows slowly with distance: d = 0 gives 1.4 and d = 90 gives 2.8, while d of -10 or
        /// below makes the logarithm infinite or NaN.
        /// </summary>
        protected override float ComputeScaleFactor(float d)
        {
            return (float) (Math.Log10(d + 10)) * 1.4f;
        }

        private void SetLengthOfAxis(GameObject go, float dx, float dy, float dz, bool delta)
        {
            // Picks the handle from the dragged object's registered axis type. For X, Y and Z the
            // handle root is the dragged object's parent.
            var eType = _axisMap[go];
            if (eType == EGizmosAxisType.X)
            {
                SetLengthOfAxis(go.transform.parent, dx, delta);
            }
            else if (eType == EGizmosAxisType.Y)
            {
                SetLengthOfAxis(go.transform.parent, dy, delta);
            }
            else if (eType == EGizmosAxisType.Z)
            {
                SetLengthOfAxis(go.transform.parent, dz, delta);
            }
            else if (eType == EGizmosAxisType.CENTER)
            {
                // The center handle applies dx to all three axes, which keeps the stretch uniform.
                SetLengthOfAxis(_X, dx, delta);
                SetLengthOfAxis(_Y, dx, delta);
                SetLengthOfAxis(_Z, dx, delta);
            }
        }

        /// <summary>
        /// Moves the Cube along local z, by the amount when delta is true or to it otherwise, then
        /// sets the Cylinder's z scale to the new length over originOffset. With originOffset 1 and
        /// the Cube at 1, a step of 0.5 puts both at 1.5. Roots without a Cylinder are left
        /// untouched.
        /// </summary>
        private void SetLengthOfAxis(Transform axisRoot, float scale, bool delta)
        {
            Transform scaler = axisRoot.Find("Cylinder");
            if (scaler != null)
            {
                var vScale = scaler.localScale;
                var indicator = axisRoot.Find("Cube");
                var vPos = indicator.localPosition;
                if (delta)
                {
                    vPos.z += scale;
                }
                else
                {
                    vPos.z = scale;
                }
                
                vScale.z = vPos.z / originOffset;
                scaler.localScale = vScale;
                indicator.localPosition = vPos;
            }
        }
    }
}
