/*
 * Slows game time by dividing Time.timeScale and Time.fixedDeltaTime by a factor, then tweens both
 * back with DOTween on unscaled updates, so the tweens run at real speed while game time is
 * slowed. TimeScalePauseAndOut drops at once and eases back; TimeScaleInOut eases down over
 * pauseTime and then back. Only one effect is kept in _inOutSequence: each start kills the
 * previous one first, and Kill(name) stops it only when the name matches.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace Welvalin.App
{
    public static class TimeScaleController
    {
        /// <summary>
        /// The one effect currently running; each new call replaces it rather than queueing behind
        /// it.
        /// </summary>
        static ITimeScaleTweener _inOutSequence;

        /// <summary>
        /// Works with greater time scale values. If you want to make pause through timescale use this method or you're hurt.
        /// </summary>
        public static void TimeScalePauseAndOut(string name, float factor, float unpauseTime)
        {
            // Killing with completion snaps timeScale back to 1 and fixedDeltaTime to its saved
            // value before the new effect reads them, so slowdowns do not compound.
            if (_inOutSequence != null && _inOutSequence.IsActive())
                _inOutSequence.Kill();
            
            // Instant drop: factor 4 turns a scale of 1 into 0.25, and the tween below eases it
            // back to 1, not to any earlier value, over unpauseTime real seconds.
            Time.timeScale /= factor;
            var unpauseTimeTweener =
                DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1, unpauseTime)
                    .SetEase(Ease.InSine).SetUpdate(true);

            var fixedDeltaTimeScale = Time.fixedDeltaTime;
            // Dividing the physics step by the same factor keeps the number of fixed updates per
            // real second unchanged, e.g. 0.02 becomes 0.005 before easing back to the value saved
            // above.
            Time.fixedDeltaTime /= factor;
            var unpauseFixedDeltatimeTweener =
                DOTween.To(() => Time.fixedDeltaTime, x => Time.fixedDeltaTime = x, fixedDeltaTimeScale, unpauseTime)
                    .SetEase(Ease.InSine).SetUpdate(true);
            
            var unpauseTweener = new UnpauseTweener();
            unpauseTweener.Activate(name, unpauseTimeTweener, unpauseFixedDeltatimeTweener);

            _inOutSequence = unpauseTweener;
        }

        public static void TimeScaleInOut(string name, float factor, float pauseTime, float unpauseTime)
        {
            if (_inOutSequence != null && _inOutSequence.IsActive())
                _inOutSequence.Kill();
            
            // Two sequences run side by side, one per time value, each playing its slow-down step
            // and then its restore step.
            var sequenceTime = DOTween.Sequence();
            // The target is computed once, at call time, from the current scale: 1 with factor 2
            // reaches 0.5 after pauseTime, then the next step eases to 1 over unpauseTime.
            sequenceTime.Append(DOTween.To(() => Time.timeScale, x => Time.timeScale = x, Time.timeScale / factor, pauseTime)
                .SetEase(Ease.InSine).SetUpdate(true));
            
            sequenceTime.Append(DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1, unpauseTime)
                .SetEase(Ease.InSine).SetUpdate(true));
            
            // Read after the previous effect was killed, so the restore target is the normal step
            // rather than a slowed one.
            var fixedDeltaTimeScale = Time.fixedDeltaTime;
            var fixedDeltaSequence = DOTween.Sequence();
            fixedDeltaSequence.Append(DOTween
                .To(() => Time.fixedDeltaTime, x => Time.fixedDeltaTime = x, Time.fixedDeltaTime / factor, pauseTime)
                .SetEase(Ease.InSine).SetUpdate(true));

            fixedDeltaSequence.Append(DOTween
                .To(() => Time.fixedDeltaTime, x => Time.fixedDeltaTime = x, fixedDeltaTimeScale, unpauseTime)
                .SetEase(Ease.InSine).SetUpdate(true));

            
            var inOutTweener = new InOutSequence();
            inOutTweener.Activate(name, sequenceTime, fixedDeltaSequence);

            _inOutSequence = inOutTweener;
        }

        /// <summary>
        /// Lets a caller stop only the effect it started; a name that does not match does nothing.
        /// The stopped effect is completed, so both time values land on their restore targets.
        /// </summary>
        public static void Kill(string name)
        {
            if (_inOutSequence != null)
            {
                if (_inOutSequence.Name == name)
                {
                    _inOutSequence.Kill();
                }
            }
        }

        class UnpauseTweener : ITimeScaleTweener
        {
            TweenerCore<float, float, FloatOptions> _unpauseTime;
            TweenerCore<float, float, FloatOptions> _unpauseFixedDeltaTime;
            string _name;

            public UnpauseTweener()
            {
                
            }
        
            public string Name => _name;

            public void Activate(string name ,TweenerCore<float, float, FloatOptions> unpauseTimeTweener, TweenerCore<float, float, FloatOptions> unpauseFixedDeltatimeTweener)
            {
                if (IsActive())
                    Kill();
            
                _name = name;
                _unpauseTime = unpauseTimeTweener;
                _unpauseFixedDeltaTime = unpauseFixedDeltatimeTweener;
            }
        
            public bool IsActive()
            {
                // Fields are cleared only in Kill, so this stays true after the tweens finish on
                // their own, until Kill is called.
                return _unpauseTime != null || _unpauseFixedDeltaTime != null;
            }

            public void Kill()
            {
                if (_unpauseTime != null)
                {
                    // Passing true completes the tween first, applying its end value before
                    // removal.
                    _unpauseTime.Kill(true);
                    _unpauseTime = null;
                }
                        
                if (_unpauseFixedDeltaTime != null)
                {
                    _unpauseFixedDeltaTime.Kill(true);
                    _unpauseFixedDeltaTime = null;
                }
            }
        
        }
      
        /// <summary>
        /// Same lifecycle as UnpauseTweener, but holding the two sequences built by TimeScaleInOut.
        /// </summary>
        class InOutSequence : ITimeScaleTweener
        {
            Sequence _slowndownTimeSequence;
            Sequence _slowdownFixedDeltatimeSequence;
            string _name;

            public InOutSequence()
            {
                
            }

            public string Name => _name;

            public void Activate(string name, Sequence slowndownTimeSequence, Sequence slowdownFixedDeltatimeSequence)
            {
                if (IsActive())
                    Kill();
            
                _name = name;
                _slowndownTimeSequence = slowndownTimeSequence;
                _slowdownFixedDeltatimeSequence = slowdownFixedDeltatimeSequence;
            }
        
            public bool IsActive()
            {
                return _slowndownTimeSequence != null || _slowdownFixedDeltatimeSequence != null;
            }

            public void Kill()
            {
                if (_slowndownTimeSequence != null)
                {
                    _slowndownTimeSequence.Kill(true);
                    _slowndownTimeSequence = null;
                }

                if (_slowdownFixedDeltatimeSequence != null)
                {
                    _slowdownFixedDeltatimeSequence.Kill(true);
                    _slowdownFixedDeltatimeSequence = null;
                }
            }
        }
        
        interface ITimeScaleTweener
        {
            string Name { get; }
            bool IsActive();
            void Kill();
        }
    }
}
