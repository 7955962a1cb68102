using UnityEngine;

namespace Welvalin.Shared.Utils
{
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T _instance;

        [SerializeField]
        protected bool _isDontDestroyOnLoad;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }

                return _instance;
            }
        }

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
                return;
            }

            if (_isDontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }

            Init();
        }

        protected virtual void Init()
        {
        }
    }
}
