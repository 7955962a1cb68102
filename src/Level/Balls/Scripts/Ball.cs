using System.Collections.Generic;
using Welvalin.Balls.Enums;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Enums;
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Level.Balls.Scripts
{
    [RequireComponent(typeof(Rigidbody), typeof(SphereCollider))]
    public class Ball : BaseSceneObject
    {
        [SerializeField] private BallCategory _category;
        [SerializeField] private float _speed = 15f;
        [SerializeField] private int _damage = 1;
        [SerializeField] private Animator _animator;
        [SerializeField] private GameObject _visualEffect;
        [SerializeField] private GameObject _catchBonusEffect;
        [SerializeField] private GameObject _bonusSpeedUpEffect;
        [SerializeField] private GameObject _bonusSlowDownEffect;

        public QAction<Ball> OnDied = new QAction<Ball>();

        private readonly Dictionary<BonusMode, bool> _activeBonuses = new Dictionary<BonusMode, bool>
        {
            { BonusMode.BigBall, false },
            { BonusMode.SmallBall, false },
            { BonusMode.QuickBall, false },
            { BonusMode.SlowBall, false }
        };

        private Rigidbody _rigidbody;
        private SphereCollider _collider;
        private Vector3 _defaultScale;
        private Vector3 _direction = Vector3.forward;
        private float _speedBuffMultiplier = 1f;
        private bool _used;
        private bool _sleeping;
        private Arkanoid.Level _level;
        private SlowTimeBuff _slowTimeBuff;

        public BallCategory Category => _category;

        public Dictionary<BonusMode, bool> ActiveBonuses => _activeBonuses;

        public GameObject BonusSpeedUpEffect => _bonusSpeedUpEffect;

        public GameObject BonusSlowDownEffect => _bonusSlowDownEffect;

        public Collider Collider => _collider;

        public GameObject WallHited { get; set; }

        public bool IsAdditionalBall { get; set; }

        public Vector3 OldVelocity { get; private set; }

        public int Damage => Mathf.CeilToInt(_damage * DamageBuffMultiplier);

        public float DamageBuffMultiplier { private get; set; } = 1f;

        public float Radius => _collider.radius * transform.lossyScale.x;

        public float RadiusBuffMultiplier
        {
            set => transform.localScale = _defaultScale * value;
        }

        public float SpeedBuffMultiplier
        {
            set
            {
                _speedBuffMultiplier = value;
                UpdateVelocity();
            }
        }

        public bool IsVisualEffectEanble
        {
            set => _visualEffect.SetActive(value);
        }

        public bool Used
        {
            get => _used;
            set
            {
                _used = value;
                UpdateVelocity();
            }
        }

        public bool Sleeping
        {
            get => _sleeping;
            set
            {
                _sleeping = value;
                UpdateVelocity();
            }
        }

        public Vector3 Position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Vector3 Direction
        {
            get => _direction;
            set
            {
                _direction = value.normalized;
                UpdateVelocity();
            }
        }

        public Vector3 Velocity
        {
            get => _rigidbody.velocity;
            set
            {
                _rigidbody.velocity = value;
                _direction = value.normalized;
            }
        }

        private bool Moving => _used && !_sleeping && !Paused;

        private Arkanoid.Level Level => _level ?? (_level = FindObjectOfType<Arkanoid.Level>());

        private SlowTimeBuff SlowTimeBuff => _slowTimeBuff ??= (SlowTimeBuff) Level.GetSpellController(SpellCategory.SlowTime).Spell;

        public void Spawn(Vector3 position, Vector3 direction)
        {
            Position = position;
            _sleeping = false;
            Direction = direction;
        }

        public void Unstick(Vector3 position, Vector3 direction)
        {
            Spawn(position, direction);
        }

        public void Die()
        {
            OnDied.Invoke(this);
        }

        public void UpdateAnimation(string state)
        {
            _animator.Play(state);
        }

        public void ActivateCatchBonusEffetct()
        {
            _catchBonusEffect.SetActive(false);
            _catchBonusEffect.SetActive(true);
        }

        public override void Pause()
        {
            // Takes up a bounce of the last physics step, so that Unpause goes on with it.
            FixedUpdate();
            base.Pause();
            UpdateVelocity();
        }

        public override void Unpause()
        {
            base.Unpause();
            UpdateVelocity();
        }

        private void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
            _collider = GetComponent<SphereCollider>();
            _defaultScale = transform.localScale;
        }

        private void FixedUpdate()
        {
            if (!Moving)
            {
                return;
            }

            var velocity = Velocity;
            velocity.y = 0f;
            if (velocity != Vector3.zero)
            {
                _direction = velocity.normalized;
            }

            UpdateVelocity();
            OldVelocity = Velocity;
        }

        private void OnCollisionEnter(Collision collision)
        {
            Level.PrefabFactory.InstantiateClashBall(_category, collision.contacts[0].point);
        }

        private void UpdateVelocity()
        {
            if (!Moving)
            {
                _rigidbody.velocity = Vector3.zero;
                _rigidbody.isKinematic = true;
                return;
            }

            _rigidbody.isKinematic = false;
            _rigidbody.velocity = _direction * (_speed * _speedBuffMultiplier);
            if (SlowTimeBuff.IsSpellEnabled && Level.PaddleZone.IsInsideZone(Position))
            {
                _rigidbody.velocity /= SlowTimeBuff.BallSpeedDivider;
            }
        }
    }
}
