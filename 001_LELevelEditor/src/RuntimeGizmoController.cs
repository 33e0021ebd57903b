/*
 * Lets editor code attach a shared move, rotate or scale gizmo from Wing.Gizmos.GizmosManager to
 * one Target object, and turns drags on that gizmo into transform changes on the target. moveObj,
 * rotObj and scaleObj may first retarget, then call SetGizmos. SetGizmos hides the previous gizmo,
 * fetches the requested one, places it on the target and shows it. Each gizmo's callback is
 * subscribed only on the first pass, guarded by the three flags, and it reads Target when it
 * fires, so later retargeting reuses the same handler. Update hides the active gizmo once Target
 * becomes null or destroyed.
 */
using UnityEngine;

public class RuntimeGizmoController : MonoBehaviour
{
	public GameObject Target;

	private GameObject mCurrentGizmos;
	private Wing.Gizmos.EGizmosType mGizmosType;

	/// <summary>
	/// Each flag stays true for the component's lifetime, so its handler is added at most once per
	/// component even though the gizmo is fetched on every call.
	/// </summary>
	private bool mMoveInitialed = false;
	private bool mScaleInitialed = false;
	private bool mRotateInitialed = false;

	void Update()
	{
		// Unity's == null also matches destroyed objects, and clearTarget leads here on the next
		// frame.
		if(Target == null && mCurrentGizmos != null)
		{
			// Look if the target was destroyed.
			mCurrentGizmos.SetActive(false);
		}
	}

	public void setTarget(GameObject obj = null)
	{
		if(obj != null)
			Target = obj;
	}

	public void clearTarget()
	{
		Target = null;
	}

	public void moveObj(GameObject obj = null)
	{
		if(obj != null)
			Target = obj;
		
		if(Target == null)
			return;
		
		SetGizmos(Wing.Gizmos.EGizmosType.Move);
	}

	public void rotObj(GameObject obj = null)
	{
		if(obj != null)
			Target = obj;
		
		if(Target == null)
			return;
		
		SetGizmos(Wing.Gizmos.EGizmosType.Rotate);
	}
	
	public void scaleObj(GameObject obj = null)
	{
		if(obj != null)
			Target = obj;
		
		if(Target == null)
			return;
		
		SetGizmos(Wing.Gizmos.EGizmosType.Scale);
	}

	private void SetGizmos(Wing.Gizmos.EGizmosType gtype)
	{
		if(mCurrentGizmos != null)
			mCurrentGizmos.SetActive(false);

		switch (gtype)
		{
		case Wing.Gizmos.EGizmosType.Move:
			mCurrentGizmos = SetMove();
			break;
		case Wing.Gizmos.EGizmosType.Scale:
			mCurrentGizmos = SetScale();
			break;
		case Wing.Gizmos.EGizmosType.Rotate:
			mCurrentGizmos = SetRotate();
			break;
		}

		if (mCurrentGizmos != null)
		{
			mCurrentGizmos.transform.position = Target.transform.position;
			mCurrentGizmos.transform.localRotation = Target.transform.localRotation;

			mCurrentGizmos.SetActive(true);
		}
	}

	private GameObject SetMove()
	{
		Wing.Gizmos.GizmosMove lMove = Wing.Gizmos.GizmosManager.Instance.GetSingleMove();

		if (!mMoveInitialed)
		{
			lMove.OnMove += delegate
			(float dx, float dy, float dz)
			{
				this.Target.transform.Translate(dx, dy, dz);
			};

			mMoveInitialed = true;
		}
		return lMove.gameObject;
	}

	private GameObject SetScale()
	{
		Wing.Gizmos.GizmosScale lScale = Wing.Gizmos.GizmosManager.Instance.GetSingleScale();

		if (!mScaleInitialed)
		{
			lScale.OnScale += delegate
			(float dx, float dy, float dz)
			{
				this.Target.transform.localScale += new Vector3(dx, dy, dz);
			};

			mScaleInitialed = true;
		}
		return lScale.gameObject;
	}

	private GameObject SetRotate()
	{
		Wing.Gizmos.GizmosRotate lRotate = Wing.Gizmos.GizmosManager.Instance.GetSingleRotate();
		lRotate.EnableFreeRotate = true;

		if (!mRotateInitialed)
		{
			lRotate.OnRotate += delegate
			(float dx, float dy, float dz)
			{
				this.Target.transform.Rotate(new Vector3(dx, dy, dz));
			};

			mRotateInitialed = true;
		}
		return lRotate.gameObject;
	}
}
