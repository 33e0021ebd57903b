// Replacement for Simple Waypoint System (SWS): a waypoint path and a mover that walks it at a speed through a DOTween stand-in tween.
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        // The waypoints' world positions: the children are the path, in order.
        public Vector3[] GetPathPoints()
        {
            var pts = new List<Vector3>();
            for (int i = 0; i < transform.childCount; i++) pts.Add(transform.GetChild(i).position);
            return pts.ToArray();
        }
    }

    public class splineMove : MonoBehaviour
    {
        public PathManager pathContainer;
        public float speed = 5f;
        public Tweener tween;
        float resumeIn;

        // Places the object on the first waypoint and moves it linearly through the rest at speed units per second.
        public void StartMove()
        {
            if (tween != null) tween.Kill();
            tween = null;
            Vector3[] pts = pathContainer != null ? pathContainer.GetPathPoints() : new Vector3[0];
            if (pts.Length == 0) { Debug.LogWarning(name + " has no path to move on."); return; }
            var dist = new float[pts.Length];
            for (int i = 1; i < pts.Length; i++) dist[i] = dist[i - 1] + Vector3.Distance(pts[i - 1], pts[i]);
            float length = dist[pts.Length - 1];
            Transform t = transform;
            tween = new Tweener(t, speed > 0 ? length / speed : 0, (e, loop) =>
            {
                float d = e * length;
                int i = 1;
                while (i < pts.Length - 1 && dist[i] < d) i++;
                if (pts.Length == 1) { t.position = pts[0]; return; }
                float seg = dist[i] - dist[i - 1];
                t.position = Vector3.Lerp(pts[i - 1], pts[i], seg > 0 ? (d - dist[i - 1]) / seg : 1);
                // Faces along the path, as the mover's default 3D path mode does.
                if (seg > 0) t.rotation = Quaternion.LookRotation(pts[i] - pts[i - 1]);
            }).SetEase(Ease.Linear);
            tween.fullPosition = 0;
        }

        // Pauses; a positive time resumes the move after that many seconds.
        public void Pause(float seconds = 0f)
        {
            if (tween == null) return;
            tween.Pause();
            resumeIn = seconds;
        }

        public void Resume()
        {
            resumeIn = 0;
            if (tween != null) tween.Play();
        }

        void Update()
        {
            if (resumeIn <= 0) return;
            resumeIn -= Time.deltaTime;
            if (resumeIn <= 0) Resume();
        }

        void OnDestroy()
        {
            if (tween != null) tween.Kill();
        }
    }
}
