// Stands in for the plug-ins' own frame drivers (DOTween's hidden component, the SDKs' main-thread callback queues): one hidden object that runs their work each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace StandIns
{
    internal sealed class PluginRunner : MonoBehaviour
    {
        private static PluginRunner _runner;
        private static List<Action> _posted = new List<Action>();

        internal static void Ensure()
        {
            if (_runner != null)
            {
                return;
            }
            if (!ReferenceEquals(_runner, null))
            {
                _posted.Clear();
                DG.Tweening.DOTween.Clear();
            }
            var go = new GameObject("[PluginRunner]") { hideFlags = HideFlags.HideInHierarchy };
            DontDestroyOnLoad(go);
            _runner = go.AddComponent<PluginRunner>();
        }

        internal static void Post(Action action)
        {
            Ensure();
            _posted.Add(action);
        }

        private void Update()
        {
            var posted = _posted;
            _posted = new List<Action>();
            foreach (var action in posted)
            {
                Messages.Guard(action);
            }
            DG.Tweening.DOTween.Update();
        }
    }
}
