using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Welvalin.Managers
{
    public static class CoroutineManager
    {
        private static CoroutineRunner _runner;

        public static void RunWithDelay(Action action, float delay)
        {
            if (_runner == null)
            {
                var runnerObject = new GameObject(nameof(CoroutineManager));
                Object.DontDestroyOnLoad(runnerObject);
                _runner = runnerObject.AddComponent<CoroutineRunner>();
            }

            _runner.StartCoroutine(Run(action, delay));
        }

        private static IEnumerator Run(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action();
        }

        private class CoroutineRunner : MonoBehaviour
        {
        }
    }
}
