/*
 * Gives each component type T one shared instance that survives scene loads. Instance finds an
 * existing T, or creates a GameObject carrying one, while Awake destroys extra copies. After
 * OnApplicationQuit, Instance returns null instead of creating anything. Subclasses put their
 * setup in OnAwake.
 */
using UnityEngine;

namespace Assets.Scripts.Utils {
    public class MonoBehaviourSingleton<T>: MonoBehaviour where T: UnityEngine.Component
    {
        private static T _instance;
        private static bool _quit;
        public static T Instance
        {
            get
            {
                // Unity's overloaded equality makes a destroyed instance compare as null, so it is
                // looked up or created again.
                if (_instance == null)
                {
                    if (_quit)
                    {
                        return null;
                    }
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        GameObject go = new GameObject();
                        go.name = typeof(T).Name;
                        _instance = go.AddComponent<T>();
                    }
                }
                if (_quit) return null;
                return _instance;
            }
        }

        public virtual void Awake()
        {
            T[] objs = FindObjectsOfType<T>();
            // With duplicates, every T except the registered instance is destroyed, and OnAwake
            // does not run for this call.
            if (objs.Length > 1)
            {
                for (var i = 0; i < objs.Length; i++)
                {
                    if (objs[i] != _instance)
                    {
                        Destroy(objs[i].gameObject);
                    }
                }
                return;
            }

            _instance = this as T;
            DontDestroyOnLoad(gameObject);
            OnAwake();
        }

        public virtual void OnAwake()
        {
        }

        public virtual void OnApplicationQuit()
        {
            _quit = true;
        }
    }
}
