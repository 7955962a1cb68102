/*
 * Fires bullets from the paddle on a fixed countdown. It only shoots while the level is not paused
 * and the paddle reports IsCompleted. Each shot spawns a bullet through the level's prefab
 * factory, plays a sound and restarts the muzzle flash.
 */
using UnityEngine;

namespace Welvalin.Paddle
{
    using Welvalin.Arkanoid;

    public class GunPaddle : MonoBehaviour
    {
        [SerializeField]
        private float _shootInterval;

        [SerializeField]
        [FMODUnity.EventRef]
        private string _paddleShot = "event:/Paddle/paddle_shot";

        [SerializeField]
        private ParticleSystem _flash;

        private Level _level;
        private float _shootDelay;

        private float ShootInterval
        {
            get { return _shootInterval; }
        }

        private Level Level
        {
            // The Level is looked up on first use and then cached.
            get { return _level ?? (_level = FindObjectOfType<Level>()); }
        }

        private void Start()
        {
            _shootDelay = ShootInterval;
        }

        private void Update()
        {
            if (Level.Paused)
                return;
            
            // Time counts down only while unpaused. Example: with an interval of 0.5, the first
            // shot fires after about 0.5 s of unpaused play.
            _shootDelay -= Time.deltaTime;

            if (_shootDelay < 0 && Level.Paddle.IsCompleted())
            {
                // The delay is reset to the full interval, and any overshoot below zero is
                // discarded.
                _shootDelay = ShootInterval;
                Shoot();
            }
        }

        private void Shoot()
        {
            Level.PrefabFactory.InstantiateBulletPaddle(transform.position);
            FMODUnity.RuntimeManager.PlayOneShot(_paddleShot);
            // Clear removes any leftover particles, so each shot replays the flash from the start.
            _flash.Clear();
            _flash.Play();
        }
    }
}
