/*
 * Base class for all bricks, holding health, visibility, armor, view and animator, all linked to
 * the scene's Level. Assigning Health is the central path: it clamps at zero, refreshes the view
 * and, when the value drops, runs DamageHandle. DamageHandle plays a damage animation, updates the
 * health bar and raises OnDamaged; at zero it removes the brick from the Level and runs
 * PlayDestroy, which leads to DisableBrickView. OnEnable registers the brick through Reset and
 * subscribes to level phase and camera-ready events, which OnDisable removes.
 */
using System.Collections;
using FMODUnity;
using Welvalin.Bricks.BrickView;
using Welvalin.Bricks.DestroyBrick;
using Welvalin.Bricks.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Managers;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Save.Configs;
using Welvalin.Shared.Utils;
using Welvalin.UI.Arkanoid.Bricks;
using UnityEngine;
using Arkanoid = Welvalin.Arkanoid;

namespace Welvalin.Bricks
{
    public abstract class Brick : BaseSceneObject
    {
        /// <summary>
        /// FMOD parameter through which the destroy sound receives the combo manager's current
        /// progress.
        /// </summary>
        private const string BrickDestroyParamKey = "combo_brick_destroy";
        
        [SerializeField] private BrickName _brickName;
        [SerializeField] protected DestroyBrick.DestroyBrick _destroyBrick;
        [SerializeField] private BrickView.BrickView _view;
        [SerializeField] protected Animations.BrickAnimator _brickAnimator;
        [SerializeField] protected Collider _collider;
        [SerializeField] private int _health;
        [SerializeField] private BrickArmor _brickArmor;
        [SerializeField] private BrickConfig _brickConfig;

        private Arkanoid.Level _level;
        private bool _visible;
        private Transform _transform;

        protected string BrickAction6Destroy = "event:/Bricks/brick_action6_destroy";

        /// <summary>
        /// Prevents Appearance from playing twice. Appearance and Recovery set it, and each damage
        /// clears it.
        /// </summary>
        private bool IsAppeared { get; set; }

        protected abstract BrickCategory Category { get; }

        #region Properties

        public BrickName BrickName => _brickName;
        public Collider Collider => _collider;
        public Transform Transform => _transform ?? (_transform = transform);
        /// <summary>
        /// This is a local position, whereas GetDistanceTo measures world positions.
        /// </summary>
        public Vector3 Position { get => Transform.localPosition; set => Transform.localPosition = value; }

        public Animations.BrickAnimator BrickAnimator =>
            _brickAnimator ?? (_brickAnimator = GetComponent<Animations.BrickAnimator>());

        public virtual int Health
        {
            get => _health;
            protected set
            {
                // Example: assigning 3 to a Health of 5 stores 3 and runs DamageHandle(5).
                // Assigning -2 stores 0, with isDamaged still true. Raising the value only
                // refreshes the view. The view updates before damage handling, so handlers see the
                // new value.
                var prevHealth = _health;
                var isDamaged = value < _health;
                _health = value < 0 ? 0 : value;
                
                View.UpdateView(this);

                if (isDamaged)
                {
                    DamageHandle(prevHealth);
                }
            }
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;

                foreach (Renderer visual in GetComponentsInChildren<Renderer>())
                {
                    visual.enabled = Visible;
                }
            }
        }

        public BrickConfig BrickConfig => _brickConfig;
        /// <summary>
        /// Looked up from the scene once, on first use. Reset, OnEnable and DamageHandle all depend
        /// on it.
        /// </summary>
        public Arkanoid.Level Level => _level ?? (_level = FindObjectOfType<Arkanoid.Level>());
        public BrickArmor BrickArmor => _brickArmor;
        protected BrickView.BrickView View => _view;

        protected bool IsReady { get; private set; } = false;

        #endregion

        #region Events

        public QAction OnAppearance = new QAction();

        public QAction<Brick> OnDamaged = new QAction<Brick>();
        public QAction OnPause = new QAction();
        public QAction OnUnpause = new QAction();

        public QAction OnDestroing =
            new QAction();

        #endregion

        public void SetReady()
        {
            IsReady = true;
        }

        public float GetDistanceTo(Vector3 pos)
        {
            return Vector3.Distance(Transform.position, pos);
        }

        public override void Pause()
        {
            base.Pause();

            OnPause.Invoke();
        }

        public override void Unpause()
        {
            base.Unpause();

            OnUnpause.Invoke();
        }

        public virtual void CauseDamage(int damage, bool isPureDamage = false)
        {
            // Non-positive damage is ignored entirely, so it neither reveals the brick nor
            // triggers damage handling.
            if (damage <= 0)
            {
                return;
            }

            if (!Visible)
            {
                Visible = true;
            }

            if (!isPureDamage && BrickArmor != null)
            {
                // Pure damage bypasses armor. An armored brick reduces each hit to at most its
                // armor value.
                damage = BrickArmor.AbsorbDamage(damage);
            }

            // Clamping to current health keeps the result at zero or above: a hit of 5 on Health 3
            // subtracts 3. A zero result still runs the setter, but isDamaged is false.
            Health -= Mathf.Clamp(damage, 0, Health);
        }

        public virtual void Heal(int healAmount, float delay)
        {
            // Runs after the delay through CoroutineManager. Health is checked at that moment, so
            // a brick destroyed in the meantime is not revived. Each heal also advances the config
            // colour to the next one in BrickColorSettings.
            System.Action heal = () =>
            {
                if (Health <= 0)
                {
                    return;
                }

                Health += healAmount;
                BrickAnimator.SetAnimation(Animations.BrickAnimator.BrickAnimationType.Healing);

                _brickConfig.ChangeColor(BrickColorSettings.GetNextColor(_brickConfig.BrickColor));
            };

            CoroutineManager.RunWithDelay(heal, delay);
        }

        public void Appearance()
        {
            // Hidden bricks never appear through this path; only Recovery forces them to appear.
            if (BrickConfig.IsHiddenBrick || IsAppeared)
            {
                return;
            }

            IsAppeared = true;

            if (BrickAnimator != null)
            {
                BrickAnimator.PlayAppearanceAnimation();
            }

            OnAppearance.Invoke();
        }

        public virtual void Recovery()
        {
            // Reset re-registers the brick with the Level and restores config health. The
            // collider, view and health bar are then switched back on, whether destruction or
            // OnEnable hid them.
            Reset();

            IsAppeared = true;

            _collider.enabled = true;
            View.gameObject.SetActive(true);
            View.HealthBar.gameObject.SetActive(true);

            BrickAnimator.PlayAppearanceAnimation();

            OnAppearance.Invoke();
        }

        protected virtual void Reset()
        {
            Level.AddBrick(this);

            _collider.enabled = true;
            View.HealthBar.SetStartHealthCount(BrickConfig.Health);
            // If the current value is above BrickConfig.Health, this assignment counts as damage
            // and runs DamageHandle. From zero it is a plain increase.
            Health = BrickConfig.Health;
            Visible = true;
        }

        protected virtual void DamageHandle(int prevHealth)
        {
            // Clearing IsAppeared lets a later camera-ready or Appearance call replay the
            // appearance animation.
            IsAppeared = false;


            if (BrickAnimator != null && Health > 0)
            {
                // An armored brick gets the under-armor variant. No animation is requested once
                // health reaches zero.
                BrickAnimator.SetAnimation(BrickArmor != null && BrickArmor.IsUnderArmor() 
                    ? Animations.BrickAnimator.BrickAnimationType.UnderArmorDemage
                    : Animations.BrickAnimator.BrickAnimationType.BrickDamaged);
            }

            View.HealthBar.SetValue(prevHealth, Health);

            OnDamaged.Invoke(this);

            if (Health > 0)
            {
                return;
            }

            // Only a brick whose health has reached zero is removed from the Level and destroyed.
            Level.RemoveBrick(this);
            PlayDestroy();
        }

        #region MonoBehaviour

        protected virtual void OnEnable()
        {
            Level.OnLevelPhaseChanged += LevelPhaseChanged;
            Level.FlyingCameraController.OnCameraReady += Appearance;
            // Reset runs on every enable, so re-enabling a brick restores its config health and
            // adds it to the Level again.
            Reset();
            View.HideMarker();

            // Hidden bricks start with their collider, view and health bar switched off.
            if (BrickConfig.IsHiddenBrick)
            {
                _collider.enabled = false;
                View.gameObject.SetActive(false);
                View.HealthBar.gameObject.SetActive(false);
            }
        }

        protected virtual void OnDisable()
        {
            Level.OnLevelPhaseChanged -= LevelPhaseChanged;
            Level.FlyingCameraController.OnCameraReady -= Appearance;
        }

        private void LevelPhaseChanged(LevelPhase phase)
        {
            // The protective-wall marker is shown on any phase change other than into Intro, for a
            // living brick with a wall category. DisableBrickView clears that category, so a
            // destroyed brick never shows the marker again.
            if (phase == LevelPhase.Intro || BrickConfig.ProtectiveWallCategory == ProtectiveWallCategory.None || Health <= 0)
            {
                return;
            }

            View.ShowMarker();
        }

        #endregion

        protected virtual void PlayDestroy()
        {
            // Raised first so listeners such as BrickArmor can reset their state before the view
            // is disabled.
            OnDestroing.Invoke();

            if (_destroyBrick != null)
            {
                _destroyBrick.Show(this);
            }
            
            RuntimeManager.PlayOneShot(BrickAction6Destroy, BrickDestroyParamKey, Level.ComboManager.CurrentProgress);
            
            StartCoroutine(DefferedBrickDestroy());
        }

        /// <summary>
        /// The base version hides the brick immediately and then only waits half a second;
        /// overrides can add work after the wait.
        /// </summary>
        protected virtual IEnumerator DefferedBrickDestroy()
        {
            DisableBrickView();

            yield return new WaitForSeconds(0.5f);
        }

        protected virtual void DisableBrickView()
        {
            // The destroyed message carries the subclass Category, so listeners can tell brick
            // kinds apart.
            MessagingSystem.Instance.EnqueueMessage(new BrickDestroyedMessage(Category));
            BrickConfig.ProtectiveWallCategory = ProtectiveWallCategory.None;

            _collider.enabled = false;
            BrickAnimator.SetAnimation(Animations.BrickAnimator.BrickAnimationType.Die);
            View.gameObject.SetActive(false);
            View.HideMarker();
            View.HealthBar.gameObject.SetActive(false);

            if (BrickArmor != null)
            {
                BrickArmor.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// BrickHealer skips bricks that report true here, so healers never heal each other.
        /// </summary>
        public virtual bool IsHealer()
        {
            return false;
        }
    }
}
