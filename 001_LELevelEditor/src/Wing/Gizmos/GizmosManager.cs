/*
 * Hands out the rotate, move and scale gizmo components, each built on first request and cached
 * for reuse, and tests whether the mouse is over a gizmo. Rotate gizmos are built in code under
 * this object, while move and scale gizmos are cloned from prefabs in Resources. Unity's
 * overloaded null check treats a destroyed cached gizmo as missing, so the next request builds a
 * new one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Wing.Utils;

namespace Wing.Gizmos
{
	public class GizmosManager : MonoSingleton<GizmosManager>
	{
		private GizmosMove _gizmosMove;
		private GizmosScale _gizmosScale;
		private GizmosRotate _gizmosRotate;
		
		/// <summary>
		/// Casts a ray up to 1000 units from the main camera through the mouse position against the
		/// "Gizmos" layer only, and any hit counts as true.
		/// </summary>
		public static bool IsOnGizmos()
		{
			var layer = LayerMask.NameToLayer("Gizmos");
			var isHit = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hit, 1000, 1 << layer);
			if (isHit && hit.collider.gameObject != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		public GizmosRotate GetSingleRotate()
		{
			if (_gizmosRotate == null)
			{
				_gizmosRotate = CreateRotate();
			}

			return _gizmosRotate;
		}

		public GizmosRotate CreateRotate()
		{
			GameObject root = new GameObject("gizmos-rotate");
			root.transform.SetParent(transform); // 暂时放在gizmos gameobject下
			
			return root.AddComponent<GizmosRotate>();
		}
		
		public GizmosMove GetSingleMove()
		{
			if (_gizmosMove == null)
			{
				_gizmosMove = CreateMove();
			}

			return _gizmosMove;
		}

		public GizmosMove CreateMove()
		{
			GameObject instance = Instantiate(Resources.Load("Prefabs/GizmosMove") as GameObject);
			return instance.GetComponent<GizmosMove>();
		}

		public GizmosScale GetSingleScale()
		{
			if (_gizmosScale == null)
			{
				_gizmosScale = CreateScale();
			}

			return _gizmosScale;
		}
		
		public GizmosScale CreateScale()
		{
			GameObject instance = Instantiate(Resources.Load("Prefabs/GizmosScale") as GameObject);
			return instance.GetComponent<GizmosScale>();
		}
	}
}
