/*
 * Drives a single falling bomb aimed at one brick. Each unpaused frame it steps toward the target
 * brick. On hitting that brick it deals damage, detaches from the brick and drops to ground level.
 * Once its height reaches zero it starts the explosion once, then destroys its prefab root when
 * the particles finish.
 */
using System.Collections;
using System.Collections.Generic;
using Welvalin.Arkanoid;
using Welvalin.Bricks;
using Welvalin.Bricks.Animations;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Spells
{
    using Level = Welvalin.Arkanoid.Level;

    public class Bomb : MonoBehaviour
    {
        [SerializeField] float _gravityFrom;
        [SerializeField] float _gravityTo;
        [SerializeField] float _startSpeed;
        [SerializeField] float _damageMultiplier;
        [SerializeField] ParticleSystem _explosionParticleSystem;
        [SerializeField] Transform _comet;
        float _gravity;
        Level _level;
        float _speed;
        Transform _transform;
        Coroutine _explosionCoroutine;
        
        /// <summary>
        /// Must be assigned before Start, because Start and Update dereference it; BombingBuff sets
        /// it right after Instantiate.
        /// </summary>
        public Brick TargetBrick { private get; set; }
        private Level Level => _level ??= FindObjectOfType<Level>();
        
        void Awake()
        {
            _gravity = Random.Range(_gravityFrom, _gravityTo);
            _speed = _startSpeed;
            _transform = transform;
        }

        void Start()
        {
            _explosionParticleSystem.Pause();
            TargetBrick.BrickAnimator.SetAnimation(BrickAnimator.BrickAnimationType.SpellBombing);
        }

        void Update()
        {
            if (Level.Paused)
                return;

            // The per-frame step is recomputed as previous speed times deltaTime plus gravity:
            // speed 10, dt 0.02 and gravity 3 give a step of 3.2.
            _speed = (_speed * Time.deltaTime) + _gravity;

            _transform.position = Vector3.MoveTowards(_transform.position, TargetBrick.Position, _speed);
            
           // The null check keeps the explosion from starting more than once after the bomb
           // reaches ground level.
           if (_transform.position.y <= 0 && _explosionCoroutine == null)
                _explosionCoroutine = StartCoroutine(PlayExplosionAndDestroy(_explosionParticleSystem));
        }
        
        void OnCollisionEnter(Collision collision)
        {
            GameObject other = collision.gameObject;
            
            if (!other.CompareTag("Brick"))
                return;

            Brick targetBrick = other.transform.GetComponentInParent<Brick>();

            // Only the assigned target counts, and only while it still has health.
            if (targetBrick == null || targetBrick != TargetBrick || targetBrick.Health <= 0)
                return;
                
            // A KingBrick always takes 2; any other brick takes its health times the multiplier,
            // truncated, so health 7 at 0.5 takes 3.
            int damage = targetBrick.CompareTag("KingBrick") ? 2 : (int) (targetBrick.Health * _damageMultiplier);                  
            targetBrick.CauseDamage(damage, true);
            TargetBrick.BrickAnimator.ResetAnimationState();
            // Detaching the prefab root keeps the bomb alive if the damaged brick is destroyed.
            transform.parent.gameObject.transform.parent = null;
            // Snapping to y 0 makes the next Update start the explosion.
            _transform.position = new Vector3(targetBrick.Position.x, 0, targetBrick.Position.z);
            var newPos = _transform.position;
            newPos.y = 0;
            _transform.position = newPos;
            Level.ShakeController.PlayBombingSpellShake();
        }
        
        IEnumerator PlayExplosionAndDestroy(ParticleSystem ps)
        {
            // Moves the comet 100 units down, out of view, while the explosion plays.
            var newPos = _comet.position;
            newPos.y -= 100;
            _comet.position = newPos;
            _explosionParticleSystem.Play();
            yield return new WaitForSeconds(ps.main.duration);
            Destroy(transform.parent.gameObject);
        }
    }
}
