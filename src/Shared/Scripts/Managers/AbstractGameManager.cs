namespace Welvalin.Shared.Scripts.Managers
{
    public abstract class AbstractGameManager
    {
        internal void Init()
        {
            Initialize();
        }

        protected abstract void Initialize();

        protected static T FindObjectOfType<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        protected static T[] FindObjectsOfType<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectsOfType<T>();
        }
    }
}
