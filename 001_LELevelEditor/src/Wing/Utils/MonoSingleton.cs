using UnityEngine;

namespace Wing.Utils
{
    // The live instance in the scene, or a new GameObject named after T carrying it. A destroyed
    // instance compares equal to null, so it is found or made again on the next call.
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }

                return _instance;
            }
        }
    }
}
