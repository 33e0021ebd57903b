/*
 * Holds snapping rules for angles, grids, moves, rotations and scales, sharing a base with an
 * on/off switch, a precision step and a tolerance derived from it. Each Snap returns false while
 * disabled. Otherwise it computes a candidate through GemetryHelper and returns true, with the
 * candidate in outVal, when force is set or the input lies close enough to it.
 */
using UnityEngine;
using Wing.Utils;

namespace Wing.Gizmos
{
	public class AngleSnap : SnapBase
	{
		public AngleSnap()
		{
			Precision = 15;
		}

		private float mAngle;
		public float CurrentAngle
		{
			get { return mAngle; }
		}
		
		public Vector3 Center = Vector3.zero;

		protected override void CalcTolerance()
		{
			mTolerance = Precision * 0.2f;
		}

		public override bool Snap(Vector3 inVal, ref Vector3 outVal, bool force = false)
		{
			if (!Enable)
				return false;

			var norm = inVal.normalized;
			var angle = GemetryHelper.VectorAngle(Vector3.right, norm);
			
			mAngle = GemetryHelper.ValueMod(angle, Precision);
			
			// This test compares against Precision rather than the tolerance. The result is a unit
			// vector in the XZ plane, turned mAngle degrees about Y.
			if (force || Mathf.Abs(angle - mAngle) <= Precision)
			{
				outVal = Quaternion.Euler(0, mAngle, 0) * Vector3.right;
				return true;
			}
			
			return false;
		}	
		
	}
	
	public class GridSnap : SnapBase
	{
		public GridSnap()
		{
			Precision = 1.0f;
		}

		public Vector3 Center = Vector3.zero;

		protected override void CalcTolerance()
		{
			mTolerance = Precision * 0.2f;
		}
		
		public override bool Snap(Vector3 inVal, ref Vector3 outVal, bool force = false)
		{
			if (!Enable)
				return false;

			var val = inVal;
			var mod = GemetryHelper.Vector3Mod(val - Center, Precision);

			var origin = val - mod;

			origin.x = Mathf.Abs(origin.x);
			origin.y = Mathf.Abs(origin.y);
			origin.z = Mathf.Abs(origin.z);

			// Closeness here is the largest absolute component, not the vector length; with the
			// default precision of 1 the tolerance is 0.2.
			var max = Mathf.Max(origin.x, origin.y, origin.z);
			if (force || max <= mTolerance)
			{
				outVal = mod;
				return true;
			}

			return false;
		}	
		
	}
	
	public class MoveSnap : SnapBase
	{
		public MoveSnap()
		{
			Precision = 1.0f;
		}

		public Vector3 Center = Vector3.zero;

		protected override void CalcTolerance()
		{
			mTolerance = Precision * 0.05f;
		}
		
		
		public override bool Snap (Vector3 inVal, ref Vector3 outVal, bool force = false)
		{
			if (!Enable)
				return false;

			var val = inVal;
			var mod = GemetryHelper.Vector3Mod(val - Center, Precision);
			
			// Uses the full vector length, and the default tolerance is 0.05 for a precision of 1.
			if (force || (val - mod).magnitude <= mTolerance)
			{
				outVal = mod;
				return true;
			}

			return false;
		}	
		
	}
	
	public class RotateSnap : SnapBase
	{
		public RotateSnap()
		{
			Precision = 5;
		}

		protected override void CalcTolerance()
		{
			mTolerance = Precision * 0.2f;
		}

		public override bool Snap (Vector3 inVal, ref Vector3 outVal, bool force = false)
		{
			if (!Enable)
				return false;

			var val = inVal;
			// outVal is written before the test, so callers get the candidate even when false is
			// returned.
			outVal = GemetryHelper.Vector3Mod(val, Precision);
			
			var dist = val - outVal;

			if (force || dist.magnitude <= Precision)
			{
				
				return true;
			}

			return false;
		}
		
	}
	
	public class ScaleSnap : SnapBase
	{
		public ScaleSnap()
		{
			Precision = 0.2f;
		}

		protected override void CalcTolerance()
		{
			mTolerance = Precision * 0.5f;
		}
		
		public override bool Snap (Vector3 inVal, ref Vector3 outVal, bool force = false)
		{
			if (!Enable)
				return false;

			var val = inVal;
			// There is no Center offset here, and a precision of 0.2 gives a tolerance of 0.1.
			var mod = GemetryHelper.Vector3Mod(val, Precision);
			
			if (force || (val - mod).magnitude <= mTolerance)
			{
				outVal = mod;
				return true;
			}

			return false;
		}	
		
	}
	
	public class SnapBase : ISnap
	{
		/// <summary>
		/// Snapping starts disabled, so every Snap returns false until Enable is set.
		/// </summary>
		protected bool mEnable = false;
		protected float mPrecision = 0;
		protected float mTolerance = 0;
		
		public bool Enable
		{
			get { return mEnable; }
			set
			{
				mEnable = value;
			}
		}
		
		public float Precision
		{
			get
			{
				return mPrecision;
			}
			// Setting Precision recomputes the tolerance through the virtual CalcTolerance, so
			// each subclass constructor that sets Precision gets its own tolerance rule.
			set
			{
				mPrecision = value;
				
				CalcTolerance();
			}
		}

		protected virtual void CalcTolerance()
		{
			mTolerance = Precision * 0.2f;
		}
		
		public virtual bool Snap(Vector3 inVal, ref Vector3 outVal, bool force = false)
		{
			outVal = Vector3.zero;
			return false;
		}

	}
}
