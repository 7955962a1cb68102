/*
 * Routes IMessage objects to handlers grouped by MessageType and by three priority tiers, each
 * tier a dictionary of handler lists. EnqueueMessage accepts a message only if some tier has an
 * entry for its type, then queues it at once or after a coroutine delay. Each frame, Update drains
 * the shared queue within a time budget, and TriggerMessage offers each message to the high,
 * middle and low tier handlers in turn until one returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.EventSystem
{
    /// <summary>
    /// The idea of messaging system is to make it easier for devs to
    /// control the execution of their messages and make the chain of execution
    /// easier to understand by using a priority parameter while attach a listener.
    /// With messaging system, Welvalin project can:
    /// 1. Ensure the execution order of message handling
    /// 2. Ensure that all of the messages are handled in 1 frame OR at least
    ///    preferred time.
    /// </summary>
    public class MessagingSystem : MonoSingleton<MessagingSystem>
    {
        #region Variables

        /// <summary>
        /// Seconds allowed for draining the queue in one Update; zero or less means no limit. The
        /// check comes before each dequeue, so at least one message runs per frame, and the message
        /// that crosses the budget still finishes.
        /// </summary>
        [SerializeField]
        private float _maxQueueProcessingTime = 0.16667f;

        /// <summary>
        /// Low-tier handler lists, dispatched last; AddListener creates them lazily, and
        /// RemoveListener leaves empty ones in place.
        /// </summary>
        private readonly Dictionary<MessageType, List<MessageHandlerDelegate>> _lowLevelListenerDict =
            new Dictionary<MessageType, List<MessageHandlerDelegate>>();

        private readonly Dictionary<MessageType, List<MessageHandlerDelegate>> _middleLevelListenerDict =
            new Dictionary<MessageType, List<MessageHandlerDelegate>>();

        private readonly Dictionary<MessageType, List<MessageHandlerDelegate>> _highLevelListenerDict =
            new Dictionary<MessageType, List<MessageHandlerDelegate>>();

        /// <summary>
        /// Pending messages in arrival order; delayed messages join only after their wait ends.
        /// </summary>
        private readonly Queue<IMessage> _messageQueue = new Queue<IMessage>();

        #endregion


        #region Public methods

        /// <summary>
        /// Empties the listeners and the queue, but delay coroutines already started will still
        /// enqueue their messages later.
        /// </summary>
        public void Clear()
        {
            _lowLevelListenerDict.Clear();
            _middleLevelListenerDict.Clear();
            _highLevelListenerDict.Clear();
            _messageQueue.Clear();
        }


        public bool EnqueueMessage(IMessage msg, float delay = 0)
        {
            // Any key counts, even one whose list RemoveListener has left empty. The check is made
            // now, not at delivery, so a delayed message is still queued if its listeners leave
            // meanwhile; a rejected message is dropped.
            if (!_highLevelListenerDict.ContainsKey(msg.Type) &&
                !_middleLevelListenerDict.ContainsKey(msg.Type) &&
                !_lowLevelListenerDict.ContainsKey(msg.Type))
            {
                return false;
            }

            if (delay > 0)
            {
                // WaitForSeconds uses scaled time, so a time scale of zero holds the message back.
                StartCoroutine(EnqueueMessageWithDelay(msg, delay));
            }
            else
            {
                _messageQueue.Enqueue(msg);
            }

            return true;
        }

        #endregion


        #region Add/Remove listener

        public bool AddListener(MessageType type, MessageHandlerDelegate handler,
            ListenerPriority priority = ListenerPriority.MiddleLevel)
        {
            if (type == MessageType.None)
            {
                Debug.LogWarningFormat("AttachListener failde due to no massage type specified");
                return false;
            }

            List<MessageHandlerDelegate> list;

            switch (priority)
            {
                case ListenerPriority.LowLevel:
                {
                    if (!_lowLevelListenerDict.ContainsKey(type))
                    {
                        _lowLevelListenerDict.Add(type, new List<MessageHandlerDelegate>());
                    }

                    list = _lowLevelListenerDict[type];
                    break;
                }

                case ListenerPriority.MiddleLevel:
                {
                    if (!_middleLevelListenerDict.ContainsKey(type))
                    {
                        _middleLevelListenerDict.Add(type, new List<MessageHandlerDelegate>());
                    }

                    list = _middleLevelListenerDict[type];
                    break;
                }

                case ListenerPriority.HighLevel:
                {
                    if (!_highLevelListenerDict.ContainsKey(type))
                    {
                        _highLevelListenerDict.Add(type, new List<MessageHandlerDelegate>());
                    }

                    list = _highLevelListenerDict[type];
                    break;
                }

                default: throw new ArgumentOutOfRangeException("priority", priority, null);
            }

            // A handler is kept once per tier. A repeat in the same tier returns false, but
            // another tier accepts it, and it may then run twice for one message.
            if (list.Contains(handler))
            {
                return false;
            }

            list.Add(handler);
            return true;
        }

        /// <summary>
        /// Searches only the tier given, so the priority must match the one used in AddListener;
        /// returns false if the type or the handler is absent there.
        /// </summary>
        public bool RemoveListener(MessageType type, MessageHandlerDelegate handler,
            ListenerPriority priority = ListenerPriority.MiddleLevel)
        {
            if (type == MessageType.None)
            {
                Debug.Log("MessagingSystem: DetachListener failed due to no message type specified");
                return false;
            }

            List<MessageHandlerDelegate> list;

            switch (priority)
            {
                case ListenerPriority.LowLevel:
                {
                    if (!_lowLevelListenerDict.ContainsKey(type))
                    {
                        return false;
                    }

                    list = _lowLevelListenerDict[type];
                    break;
                }

                case ListenerPriority.MiddleLevel:
                {
                    if (!_middleLevelListenerDict.ContainsKey(type))
                    {
                        return false;
                    }

                    list = _middleLevelListenerDict[type];
                    break;
                }

                case ListenerPriority.HighLevel:
                {
                    if (!_highLevelListenerDict.ContainsKey(type))
                    {
                        return false;
                    }

                    list = _highLevelListenerDict[type];
                    break;
                }

                default: throw new ArgumentOutOfRangeException("priority", priority, null);
            }

            if (!list.Contains(handler))
            {
                return false;
            }

            list.Remove(handler);
            return true;
        }

        #endregion


        // Message processing
        void Update()
        {
            // Dispatches messages oldest first until the queue empties or the budget is exceeded.
            // With the default 0.16667 s and messages taking 0.1 s each, the timer reads 0.1 after
            // the first message, so a second runs; it then reads 0.2, and the loop returns,
            // leaving the rest for the next frame.
            var timer = 0.0f;
            var started = System.Diagnostics.Stopwatch.GetTimestamp();

            while (_messageQueue.Count > 0)
            {
                if (_maxQueueProcessingTime > 0.0f)
                {
                    if (timer > _maxQueueProcessingTime)
                    {
                        return;
                    }
                }

                var message = _messageQueue.Dequeue();

                // Messages that handlers queue during this loop are drained in the same frame, if
                // the budget allows.
                if (!TriggerMessage(message))
                {
                    Debug.LogWarningFormat("Error when processing message: {0}", message.Type);
                }

                if (_maxQueueProcessingTime > 0.0f)
                {
                    timer = (float) (System.Diagnostics.Stopwatch.GetTimestamp() - started) / System.Diagnostics.Stopwatch.Frequency;
                }
            }
        }


        private IEnumerator EnqueueMessageWithDelay(IMessage msg, float delay)
        {
            yield return new WaitForSeconds(delay);
            _messageQueue.Enqueue(msg);
        }

        /// <summary>
        /// Tries the tiers high, middle, then low, each in registration order, and stops at the
        /// first handler that returns true, so lower tiers never see a consumed message. ToArray
        /// snapshots each list, so handlers may add or remove listeners during dispatch.
        /// </summary>
        private bool TriggerMessage(IMessage msg)
        {
            if (_highLevelListenerDict.ContainsKey(msg.Type))
            {
                foreach (var listner in _highLevelListenerDict[msg.Type].ToArray())
                {
                    if (listner.Invoke(msg))
                    {
                        return true;
                    }
                }
            }

            if (_middleLevelListenerDict.ContainsKey(msg.Type))
            {
                foreach (var listner in _middleLevelListenerDict[msg.Type].ToArray())
                {
                    if (listner.Invoke(msg))
                    {
                        return true;
                    }
                }
            }

            if (_lowLevelListenerDict.ContainsKey(msg.Type))
            {
                foreach (var listner in _lowLevelListenerDict[msg.Type].ToArray())
                {
                    if (listner.Invoke(msg))
                    {
                        return true;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Unity calls this on pause and on resume; the message is dispatched immediately,
        /// bypassing the queue, the time budget and EnqueueMessage's listener check.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            TriggerMessage(new OnApplicationPauseMessage(pauseStatus));
        }
    }
}
