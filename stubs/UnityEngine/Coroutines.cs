// Stand-in for the Unity engine: coroutines and yield instructions, run on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _wait;
        internal int _waitFrame;
        internal double _resumeAt;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitWhile : IEnumerator
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public object Current => null;

        public bool MoveNext() => _predicate();

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value(this);
                }
                else
                {
                    _completed += value;
                }
            }
            remove => _completed -= value;
        }

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            var c = _completed;
            _completed = null;
            Messages.Guard(() => c?.Invoke(this));
        }
    }
}

namespace UnityEngine.StandIn
{
    internal static class Coroutines
    {
        private static readonly List<Coroutine> Running = new List<Coroutine>();

        internal static void Clear() => Running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!Object.Alive(owner) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            Running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && c._owner == owner)
            {
                Finish(c);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in Running.ToArray())
            {
                if (ReferenceEquals(c._owner, owner))
                {
                    Finish(c);
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            c._done = true;
            c._stack.Clear();
            c._wait = null;
        }

        private static void Advance(Coroutine c)
        {
            while (!c._done)
            {
                var e = c._stack.Peek();
                bool moved;
                try
                {
                    moved = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Finish(c);
                    return;
                }
                if (c._done)
                {
                    return;
                }
                if (!moved)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator nested)
                {
                    c._stack.Push(nested);
                    continue;
                }
                if (y is Coroutine other && other._done)
                {
                    continue;
                }
                c._wait = y;
                c._waitFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                {
                    c._resumeAt = Time.timeAsDouble + w._seconds;
                }
                return;
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c._wait)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case var _ when endOfFrame:
                    return false;
                case WaitForSeconds _:
                    return Time.frameCount > c._waitFrame && Time.timeAsDouble >= c._resumeAt - 1e-6;
                case Coroutine other:
                    return other._done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return Time.frameCount > c._waitFrame;
            }
        }

        internal static void Run(bool endOfFrame)
        {
            foreach (var c in Running.ToArray())
            {
                if (!c._done && Ready(c, endOfFrame))
                {
                    c._wait = null;
                    Advance(c);
                }
            }
            Running.RemoveAll(c => c._done);
        }
    }
}
