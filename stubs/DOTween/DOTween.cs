// Stands in for DOTween (DG.Tweening): tweens and sequences run on the frame loop over their duration (scaled or unscaled time), ease, loop, and call their callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using StandIns;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InSine,
        OutQuad,
        OutExpo
    }

    public enum LoopType
    {
        Restart
    }

    public enum PathType
    {
        Linear
    }

    public enum PathMode
    {
        Ignore
    }

    public enum AxisConstraint
    {
        None
    }

    public abstract class Tween
    {
        internal object Target;
        internal float Duration;
        internal int Loops = 1;
        internal Ease EaseType = Ease.OutQuad;
        internal bool Unscaled, Backwards, Started, Completed;
        internal bool Playing = true, Alive = true;
        internal float Position;
        internal int CompletedLoops;
        internal TweenCallback OnUpdateCallback, OnStepCallback, OnCompleteCallback;

        internal abstract void Startup();

        internal abstract void Render(float progress);

        public void Kill(bool complete = false)
        {
            if (!Alive)
            {
                return;
            }
            if (complete && Loops >= 0)
            {
                Goto(Duration);
                CompletedLoops = Loops;
                Complete();
            }
            Alive = false;
            DOTween.Active.Remove(this);
        }

        public void Flip() => Backwards = !Backwards;

        public void TogglePause() => Playing = !Playing;

        public void Pause() => Playing = false;

        internal void Goto(float position)
        {
            if (!Started)
            {
                Started = true;
                Startup();
            }
            Position = position;
            Render(Duration > 0 ? Evaluate(Position / Duration) : 1f);
        }

        internal void Complete()
        {
            if (!Completed)
            {
                Completed = true;
                OnCompleteCallback?.Invoke();
            }
        }

        private float Evaluate(float t)
        {
            switch (EaseType)
            {
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                default:
                    return t;
            }
        }

        internal void Advance(float dt)
        {
            var position = Position + (Backwards ? -dt : dt);
            while (Alive)
            {
                if (!Backwards && position >= Duration)
                {
                    CompletedLoops++;
                    if (Loops >= 0 && CompletedLoops >= Loops)
                    {
                        Goto(Duration);
                        OnUpdateCallback?.Invoke();
                        OnStepCallback?.Invoke();
                        Complete();
                        Kill();
                        return;
                    }
                    position = Duration > 0 ? position - Duration : 0;
                    Goto(Duration);
                    OnStepCallback?.Invoke();
                }
                else if (Backwards && position <= 0)
                {
                    if (Loops >= 0 && CompletedLoops == 0)
                    {
                        Goto(0);
                        Playing = false;
                        OnUpdateCallback?.Invoke();
                        return;
                    }
                    CompletedLoops -= Loops >= 0 ? 1 : 0;
                    position = Duration > 0 ? position + Duration : Duration;
                    Goto(0);
                    OnStepCallback?.Invoke();
                }
                else
                {
                    break;
                }
                if (Duration <= 0)
                {
                    return;
                }
            }
            if (Alive)
            {
                Goto(position);
                OnUpdateCallback?.Invoke();
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();

        internal Sequence()
        {
            EaseType = Ease.Linear;
        }

        public Sequence Append(Tween tween)
        {
            DOTween.Active.Remove(tween);
            _items.Add(new KeyValuePair<float, Tween>(Duration, tween));
            Duration += tween.Duration;
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Render(float progress)
        {
            var time = progress * Duration;
            foreach (var item in _items)
            {
                var tween = item.Value;
                if (time < item.Key && !tween.Started)
                {
                    break;
                }
                tween.Goto(Mathf.Clamp(time - item.Key, 0, tween.Duration));
                tween.OnUpdateCallback?.Invoke();
                if (tween.Position >= tween.Duration)
                {
                    tween.Complete();
                }
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Active = new List<Tween>();

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var from = 0f;
            return Add(new TweenerCore<float, float, FloatOptions>(() => from = getter(), k => setter(from + (endValue - from) * k)), duration, null);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            var from = Vector3.zero;
            return Add(new TweenerCore<Vector3, Vector3, VectorOptions>(() => from = getter(), k => setter(from + (endValue - from) * k)), duration, null);
        }

        public static Sequence Sequence() => Add(new Sequence(), 0, null);

        public static bool IsTweening(object target) => Active.Any(t => t.Target == target);

        public static List<Tween> TweensByTarget(object target, bool playingOnly = false)
        {
            var tweens = Active.Where(t => t.Target == target && (!playingOnly || t.Playing)).ToList();
            return tweens.Count > 0 ? tweens : null;
        }

        internal static T Add<T>(T tween, float duration, object target) where T : Tween
        {
            PluginRunner.Ensure();
            tween.Duration = duration;
            tween.Target = target;
            Active.Add(tween);
            return tween;
        }

        internal static void Clear() => Active.Clear();

        internal static void Update()
        {
            foreach (var tween in Active.ToArray())
            {
                if (!tween.Alive || !tween.Playing)
                {
                    continue;
                }
                if (tween.Target is UnityEngine.Object o && o == null)
                {
                    tween.Kill();
                    continue;
                }
                Messages.Guard(() => tween.Advance(tween.Unscaled ? Time.unscaledDeltaTime : Time.deltaTime));
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.Unscaled = isIndependentUpdate;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.Loops = loops;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnUpdateCallback = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnStepCallback = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteCallback = action;
            return t;
        }

        public static TweenerCore<Vector3, Vector3[], PathOptions> SetOptions(this TweenerCore<Vector3, Vector3[], PathOptions> t, bool closePath,
            AxisConstraint lockPosition = AxisConstraint.None, AxisConstraint lockRotation = AxisConstraint.None)
        {
            t.plugOptions.closePath = closePath;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var tween = DOTween.To(() => target.position, x => target.position = x, endValue, duration);
            tween.Target = target;
            return tween;
        }

        public static TweenerCore<Vector3, Vector3[], PathOptions> DOPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Ignore)
        {
            TweenerCore<Vector3, Vector3[], PathOptions> tween = null;
            var points = new List<Vector3>();
            var lengths = new List<float>();
            tween = new TweenerCore<Vector3, Vector3[], PathOptions>(() =>
            {
                points.Add(target.position);
                points.AddRange(path);
                if (tween.plugOptions.closePath)
                {
                    points.Add(points[0]);
                }
                for (var i = 1; i < points.Count; i++)
                {
                    lengths.Add(Vector3.Distance(points[i - 1], points[i]));
                }
            }, k =>
            {
                var distance = k * lengths.Sum();
                for (var i = 0; i < lengths.Count; i++)
                {
                    if (distance <= lengths[i] || i == lengths.Count - 1)
                    {
                        target.position = lengths[i] > 0 ? points[i] + (points[i + 1] - points[i]) * Mathf.Clamp01(distance / lengths[i]) : points[i + 1];
                        return;
                    }
                    distance -= lengths[i];
                }
            });
            return DOTween.Add(tween, duration, target);
        }

        public static TweenerCore<float, float, FloatOptions> DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            var tween = DOTween.To(() => target.verticalNormalizedPosition, x => target.verticalNormalizedPosition = x, endValue, duration);
            tween.Target = target;
            return tween;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T x);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public TPlugOptions plugOptions;
        private readonly Action _startup;
        private readonly Action<float> _render;

        internal TweenerCore(Action startup, Action<float> render)
        {
            _startup = startup;
            _render = render;
        }

        internal override void Startup() => _startup();

        internal override void Render(float progress) => _render(progress);
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct PathOptions
    {
        public bool closePath;
    }
}
