/*
 * Drives a collectible resource in a level: Init sets its type, amount, sprite and particle
 * colours, and OnEnable gives it a random launch velocity that a tween eases into a steady fall
 * toward the bottom wall. Update moves it on each unpaused frame. It slows the resource inside the
 * paddle zone during slow time, doubles its speed once no bricks remain and clamps it between the
 * side walls. Touching the paddle collects it and plays a splash before it reports itself
 * destroyed. Falling past the bottom wall, or any ball dying, reports destruction at once, and the
 * ball-died subscription is dropped at that point.
 */
using System.Collections;
using DG.Tweening;
using FMODUnity;
using Welvalin.Arkanoid;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Level.Resources.Scripts
{
    public class Resource : BaseSceneObject
    {
        #region Unity editor

        [SerializeField] private float _speed;
        [SerializeField] private ParticleSystem _effectStartParticles;
        [SerializeField] private ParticleSystem _splashParticles;
        [SerializeField, EventRef] private string _effect;
        [SerializeField, EventRef] private string _ballSlowtimeHit;
        [SerializeField] private Collider _collider;
        [SerializeField] private SpriteRenderer _resourceSpriteRenderer;
        [SerializeField] private Transform _transform;

        #endregion

        private Vector3 _velocity;
        private Arkanoid.Level _level;
        private bool _collected;
        private bool _isEnterSlowTimeArea;
        private Vector3 _halfSize;

        public QAction<Resource> OnResourceDestroyed = new QAction<Resource>();
        public QAction<Resource> OnResourceCatched = new QAction<Resource>();
        public ResourceType ResourceType { get; private set; }

        public int ResourceCount { get; private set; }

        /// <summary>
        /// Guarded by _collected, so a resource raises OnResourceCatched and shows its floating
        /// amount at most once until Init clears the flag.
        /// </summary>
        public void Collect()
        {
            if (_collected)
            {
                return;
            }

            _collected = true;
            OnResourceCatched.Invoke(this);
            Level.SpawnFloatingText(ResourceCount.ToString(), _transform.position);
        }

        /// <summary>
        /// Unsubscribes from ball deaths before raising OnResourceDestroyed, so a later ball death
        /// doesn't report this resource again.
        /// </summary>
        private void DestroyResource()
        {
            Level.OnBallDied -= OnBallDied;
            OnResourceDestroyed.Invoke(this);
        }

        /// <summary>
        /// Looks the level up once and caches it; every other member reaches the level through this
        /// property.
        /// </summary>
        private Arkanoid.Level Level => _level ?? (_level = FindObjectOfType<Arkanoid.Level>());

        private void SetEffectStartParticlesColor(string minColorHex, string maxColorHex)
        {
            ColorUtility.TryParseHtmlString(minColorHex, out var colorMin);
            ColorUtility.TryParseHtmlString(maxColorHex, out var colorMax);

            var main = _effectStartParticles.main;
            main.startColor = new ParticleSystem.MinMaxGradient(colorMin, colorMax);
        }

        private void SetSplashStartParticlesColor(string minColorHex, string maxColorHex)
        {
            ColorUtility.TryParseHtmlString(minColorHex,  out var colorMin);
            ColorUtility.TryParseHtmlString(maxColorHex, out var colorMax);

            var main = _splashParticles.main;
            main.startColor = new ParticleSystem.MinMaxGradient(colorMin, colorMax);
        }

        /// <summary>
        /// Types other than the three listed keep whatever particle colours the object already had.
        /// </summary>
        public void Init(ResourceType resourceType, int resourceCount, Vector3 position)
        {
            _collected = false;
            ResourceType = resourceType;
            ResourceCount = resourceCount;
            _transform.position = position;

            _resourceSpriteRenderer.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(ResourceType);

            switch (ResourceType)
            {
                case ResourceType.Elixir:
                    SetEffectStartParticlesColor("#FFE500C6", "#FFCE0095");
                    SetSplashStartParticlesColor("#FF5A00C6", "#FFCE0095");
                    break;
                case ResourceType.Wood:
                    SetEffectStartParticlesColor("#B65900C6", "#814B0095");
                    SetSplashStartParticlesColor("#894200DD", "#D564008A");
                    break;
                case ResourceType.Crystal:
                    SetEffectStartParticlesColor("#383EFF90", "#3708FFAA");
                    SetSplashStartParticlesColor("#5A0C76DD", "#D200FF8A");
                    break;
            }
        }

        private void OnEnable()
        {
            _resourceSpriteRenderer.gameObject.SetActive(true);
            _splashParticles.gameObject.SetActive(false);
            _collider.enabled = true;
            // Example with _speed 10: speed falls in 9..11, say 10; forwardMultyplier falls in
            // 10..20, say 15; the velocity then starts at (15, 0, 30) or (-15, 0, 30), thrown
            // sideways and up the field along +z.
            var rightDirection = Random.Range(0, 2) != 0;
            var speed = Random.Range(_speed * .9f, _speed * 1.1f);
            var moveTime = Random.Range(.8f, 1.1f);
            var forwardMultyplier = Random.Range(speed, speed * 2f);
            _velocity = new Vector3(rightDirection ? 1 : -1, 0, 2f) * forwardMultyplier;

            // Eases _velocity to (0, 0, -speed), e.g. (0, 0, -10), over 0.8 to 1.1 seconds, so the
            // arc turns into a straight fall; SetUpdate(true) makes the tween ignore
            // Time.timeScale, while the movement in Update uses scaled deltaTime.
            DOTween.To(() => _velocity,
                    x => _velocity = x,
                    Vector3.back * speed,
                    moveTime)
                .SetEase(Ease.OutQuad)
                .SetUpdate(true);

            Level.OnBallDied += OnBallDied;
            // Half the collider size, used in Update to keep the whole collider inside the side
            // walls.
            _halfSize = _collider.bounds.size / 2;
        }

        private void Update()
        {
            // Paused comes from BaseSceneObject; while it is set, the resource neither moves nor
            // checks the bottom wall.
            if (Paused)
            {
                return;
            }

            var position = _transform.position;
            // Reaching or passing the bottom wall's z counts as a miss and reports destruction
            // without collecting.
            if (position.z <= Level.BottomWall.transform.position.z)
            {
                DestroyResource();
                return;
            }

            // A local copy, so the slow-time and no-brick adjustments apply to this frame only and
            // never change the tweened _velocity.
            var velocity = _velocity;

            // The cast requires the SlowTime spell controller to hold a SlowTimeBuff.
            var slowTimeController = (SlowTimeBuff)Level.GetSpellController(SpellCategory.SlowTime).Spell;
            if (slowTimeController.IsSpellEnabled && Level.PaddleZone.IsInsideZone(_transform.position))
            {
                velocity /= slowTimeController.ResourceSpeedDivider;

                // The hit sound plays only while _isEnterSlowTimeArea is still false.
                if (!_isEnterSlowTimeArea)
                {
                    _isEnterSlowTimeArea = true;
                    RuntimeManager.PlayOneShot(_ballSlowtimeHit);
                }
            }

            if (Level.GetBricks().Length == 0)
            {
                velocity *= 2;
            }

            // Example: with the left wall's max x at -5, the right wall's min x at 5 and a half
            // width of 0.5, x is held in -4.5..4.5, while y and z stay unchanged.
            var clampPosition = _transform.position + velocity * Time.deltaTime;
            clampPosition.x = Mathf.Clamp(clampPosition.x,
                Level.LeftWallBounds.max.x + _halfSize.x,
                Level.RightWallBounds.min.x - _halfSize.x);
            _transform.position = clampPosition;
        }

        private void OnDestroy()
        {
            Level.OnBallDied -= OnBallDied;
        }

        private void OnTriggerEnter(Collider col)
        {
            if (!col.CompareTag("Paddle"))
            {
                return;
            }

            // Counted before Collect; DefferedResourceDestroy then disables the collider, so the
            // paddle can't trigger it again.
            Level.LevelStatistic.OnResourceCaught();

            Collect();
            StartCoroutine(DefferedResourceDestroy());
        }

        /// <summary>
        /// Any ball death ends every resource still subscribed, whichever ball died.
        /// </summary>
        private void OnBallDied(Ball ball)
        {
            DestroyResource();
        }

        /// <summary>
        /// Disables the collider and hides the sprite at once, plays the collect sound and the
        /// splash, and reports destruction two seconds later; WaitForSeconds uses scaled time, so
        /// the wait stretches when time is slowed.
        /// </summary>
        private IEnumerator DefferedResourceDestroy()
        {
            _collider.enabled = false;
            _resourceSpriteRenderer.gameObject.SetActive(false);
            RuntimeManager.PlayOneShot(_effect);
            _splashParticles.gameObject.SetActive(true);
            yield return new WaitForSeconds(2f);
            DestroyResource();
        }
    }
}
