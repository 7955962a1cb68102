/*
 * Base for scene objects that can be frozen: Pause stops the Animation clips, Animators and
 * playing particle systems under the object's parent, or under the object itself when it has no
 * parent, and remembers them. Unpause restores only those. Both calls do nothing when the object
 * is already in the requested state, and subclasses read Paused to stop their own per-frame logic.
 */
using System.Collections.Generic;
using Welvalin.Arkanoid;
using UnityEngine;

namespace Welvalin.Level.Scenes.Scripts.Base
{
    public abstract class BaseSceneObject : MonoBehaviour
    {
        private readonly Dictionary<Animation, float> _pausedAnimations = new Dictionary<Animation, float>();
        private readonly List<Animator> _pausedAnimators = new List<Animator>();
        private readonly List<ParticleSystem> _pausedParticles = new List<ParticleSystem>();

        public bool Paused { get; private set; }

        public virtual void Pause()
        {
            if (Paused)
            {
                return;
            }

            // GetComponentsInChildren without includeInactive skips inactive objects, so anything
            // inactive at pause time is not tracked and Unpause won't touch it.
            var target = transform.parent != null ? transform.parent : transform;

            _pausedAnimations.Clear();
            foreach (var animation in target.GetComponentsInChildren<Animation>())
            {
                if (animation == null || animation.clip == null || animation[animation.clip.name] == null)
                {
                    continue;
                }

                if (animation.GetComponent<IgnorePausing>() != null)
                {
                    continue;
                }

                // The old speed is stored per component, so Unpause restores a value such as 1.5
                // rather than a default; setting the speed to 0 freezes the clip at its current
                // time.
                _pausedAnimations.Add(animation, animation[animation.clip.name].speed);
                animation[animation.clip.name].speed = 0;
            }

            _pausedAnimators.Clear();
            // Animators get no IgnorePausing check here; every active one is disabled.
            foreach (var animator in target.GetComponentsInChildren<Animator>())
            {
                _pausedAnimators.Add(animator);
                animator.enabled = false;
            }

            _pausedParticles.Clear();
            foreach (var particle in target.GetComponentsInChildren<ParticleSystem>())
            {
                if (!particle.isPlaying)
                {
                    continue;
                }

                if (particle.GetComponent<IgnorePausing>() != null)
                {
                    continue;
                }

                _pausedParticles.Add(particle);
                particle.Pause();
            }

            Paused = true;
        }

        public virtual void Unpause()
        {
            if (!Paused)
            {
                return;
            }

            // Entries destroyed while paused compare equal to null under Unity's check and are
            // skipped.
            foreach (var pausedAnimation in _pausedAnimations)
            {
                if (pausedAnimation.Key != null)
                {
                    pausedAnimation.Key[pausedAnimation.Key.clip.name].speed = pausedAnimation.Value;
                }
            }

            foreach (var pausedAnimator in _pausedAnimators)
            {
                if (pausedAnimator != null)
                {
                    pausedAnimator.enabled = true;
                }
            }

            foreach (var pausedParticle in _pausedParticles)
            {
                if (pausedParticle != null)
                {
                    pausedParticle.Play();
                }
            }

            Paused = false;
        }
    }
}
