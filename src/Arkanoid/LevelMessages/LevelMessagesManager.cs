/*
 * Runs level messages one at a time. Show and Register wrap each caller's action so that calling
 * the completion callback it receives clears _inWork. Show also starts processing; Register only
 * queues until Run is called. While running, Update takes the next queued action each frame that
 * nothing is in progress, and stops once every queue is empty.
 */
using System;
using System.Collections.Generic;
using Welvalin.Arkanoid.LevelMessages.Enums;
using UnityEngine;

namespace Welvalin.Arkanoid.LevelMessages
{
    public class LevelMessagesManager : MonoBehaviour
    {
        private readonly Dictionary<LevelMessageType, Queue<Action>> _actions =
            new Dictionary<LevelMessageType, Queue<Action>>
            {
                {LevelMessageType.Dialog, new Queue<Action>()},
                {LevelMessageType.InfoCard, new Queue<Action>()},
                {LevelMessageType.ComixEffect, new Queue<Action>()}
            };

        private bool _run;
        /// <summary>
        /// Non-null while a message is shown; the wrapped action sets it back to null when its
        /// callback is invoked.
        /// </summary>
        private Action _inWork;

        public void Show(LevelMessageType type, Action<Action> action)
        {
            _actions[type].Enqueue(() =>
            {
                action(() => { _inWork = null; });
            });

            if (_inWork == null)
                Run();
        }

        public void Register(LevelMessageType type, Action<Action> action)
        {
            _actions[type].Enqueue(() =>
            {
                action(() => { _inWork = null; });
            });
        }

        public void Run()
        {
            _run = true;
        }

        private void Awake()
        {
            _run = false;
        }

        private void Update()
        {
            // Waiting for the running action's callback keeps messages from overlapping.
            if (!_run || _inWork != null)
                return;

            // Takes the first non-empty queue met while enumerating the dictionary.
            _inWork = SelectAction();

            if (_inWork != null)
                _inWork();
            else
                Stop();
        }

        private Action SelectAction()
        {
            foreach (var queue in _actions)
                if (queue.Value.Count != 0)
                    return queue.Value.Dequeue();

            return null;
        }

        private void Stop()
        {
            _run = false;
        }
    }
}
