/*
 * Runs the falling pickup that the player catches with the paddle. Each unpaused frame it moves
 * itself, its blick and its shadow toward negative z, and slows down inside the paddle zone while
 * the slow-time spell is enabled. It destroys the bonus root once it passes the bottom wall. After
 * half a second of unpaused time it announces its appearance once. On paddle contact it reports
 * the catch, hides itself, plays a splash and destroys itself two seconds later, and
 * OnBonusDestroyed fires from OnDestroy.
 */
using Welvalin.Arkanoid;
using Welvalin.BuffsDebuffs.Bonuses;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Welvalin.Enums;
using UnityEngine;

namespace Welvalin.BuffsDebuffs
{
    using Level = Welvalin.Arkanoid.Level;

    public class Bonus : BaseSceneObject
    {
        public float speed;
        public float rotateSpeed;
        [SerializeField] protected ParticleSystem _splash;
        [SerializeField] protected GameObject _blick;
        /// <summary>
        /// Invoked from OnDestroy with this instance; the empty default lambda lets it be called
        /// with no subscriber.
        /// </summary>
        public Action<Bonus> OnBonusDestroyed = a => { };
        private readonly Vector3 _floatingTextStartPoint = new Vector3(0f, 0f, -20f);
        public BonusMode Mode => BaseBonus.BonusMode;
        Vector3 _velocity;
        GameObject _shadow;
        Level _level;
        Transform _transform;
        BaseBonus _baseBonus;
        SlowTimeBuff _slowTimeBuff;
        Transform _blickTransform;
        Transform _shadowTransform;

        /// <summary>
        /// Lazily cached lookups; GetComponentInParent searches this object and then upward, so the
        /// bonus root is found from a child.
        /// </summary>
        BaseBonus BaseBonus => _baseBonus ??= GetComponentInParent<BaseBonus>();
        Level Level => _level ??= FindObjectOfType<Level>();
        Transform Transform => _transform ??= transform;
        Transform BlickTransform => _blickTransform ??= _blick.transform;
        Transform ShadowTransform => _shadowTransform ??= _shadow.transform;
        /// <summary>
        /// Unpaused seconds left before BonusAppearedMessage is sent, set to 0.5 by Reset.
        /// </summary>
        float _timeToShowInfoCard;

        bool _bonusAppearEventTriggered;

        void Reset()
        {
            _timeToShowInfoCard = 0.5f;
        }

        void Awake()
        {
            Reset();
            // The shadow must be a child named "shadow" of this object's parent, or the
            // .gameObject access fails.
            _shadow = Transform.parent.Find("shadow").gameObject;
        }
        void Start()
        {
            // Velocity is fixed once here, so changing speed later does not affect a bonus that is
            // already falling.
            _velocity = Vector3.back * speed;
        }
        /// <summary>
        /// The cast requires the SlowTime controller's spell to be a SlowTimeBuff.
        /// </summary>
        SlowTimeBuff SlowTimeBuff => _slowTimeBuff ??= (SlowTimeBuff) Level.GetSpellController(SpellCategory.SlowTime).Spell;

        public void ImmediateBonusDestroy()
        {
            if (BaseBonus != null)
                Destroy(BaseBonus.gameObject);
        }

        void Update()
        {
            if (Paused)
                return;

            // This check comes before any movement, so a bonus past the bottom wall stops here;
            // Destroy completes at the end of the frame.
            if (Transform.position.z <= Level.BottomWall.transform.position.z)
            {
                ImmediateBonusDestroy();
                return;
            }
            
            if (!_bonusAppearEventTriggered)
            {
                // Counts only unpaused frames because of the early return above, and the flag
                // makes the message go out once.
                _timeToShowInfoCard -= Time.deltaTime;

                if (_timeToShowInfoCard < 0f)
                {
                    MessagingSystem.Instance.EnqueueMessage(new BonusAppearedMessage(BaseBonus.BonusMode));
                    _bonusAppearEventTriggered = true;
                }
            }
            
            Vector3 velocity = _velocity;

            // Slow time applies only inside the paddle zone: with speed 6 and divider 2, the bonus
            // moves 3 units per second toward -z.
            if (SlowTimeBuff.IsSpellEnabled && Level.PaddleZone.IsInsideZone(Transform.position))
                velocity /= SlowTimeBuff.BonusSpeedDivider;

            Transform.position += velocity * Time.deltaTime;
            Transform.Rotate(Vector3.up, rotateSpeed * Time.deltaTime);

            // The blick and the shadow get the same displacement so they stay aligned; the shadow
            // does not rotate.
            BlickTransform.position += velocity * Time.deltaTime;
            BlickTransform.Rotate(Vector3.up, rotateSpeed * Time.deltaTime);

            ShadowTransform.position += velocity * Time.deltaTime;
        }

        void OnDestroy()
        {
            OnBonusDestroyed(this);
        }

        void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Paddle"))
                return;

            MessagingSystem.Instance.EnqueueMessage(new BonusCaughtMessage((BaseBonus.BonusMode)));
            
            Level.LevelStatistic.OnBonusCaught();
            Level.SpawnFloatingText(ScriptLocalization.Get(BaseBonus.GetLocalizationKey()), _floatingTextStartPoint, false);
            // Hides the bonus now and destroys it after the splash has had two seconds.
            StartCoroutine(DefferedBonusDestroy());

            // SetBonus is called for every caught bonus, but the balls play their catch effect
            // only when it returns true and the mode changes balls.
            if (Level.SetBonus(BaseBonus) &&
                (BaseBonus.BonusMode == BonusMode.BigBall ||
                 BaseBonus.BonusMode == BonusMode.SmallBall ||
                 BaseBonus.BonusMode == BonusMode.QuickBall ||
                 BaseBonus.BonusMode == BonusMode.SlowBall ||
                 BaseBonus.BonusMode == BonusMode.ExtraBalls))
            {
                foreach (Ball ball in Level.Balls)
                    ball.ActivateCatchBonusEffetct();
            }
        }

        IEnumerator DefferedBonusDestroy()
        {
            gameObject.GetComponent<Renderer>().enabled = false;
            // Disabling the collider stops a second paddle trigger during the two-second wait.
            gameObject.GetComponent<Collider>().enabled = false;
            gameObject.GetComponent<Rigidbody>().isKinematic = true;
            _blick.SetActive(false);
            _shadow.SetActive(false);

            foreach (Transform child in Transform)
                child.gameObject.SetActive(false);

            // The splash is placed 2.5 units toward -z from the bonus.
            _splash.transform.position = new Vector3(Transform.position.x, Transform.position.y,Transform.position.z-2.5f);
            _splash.gameObject.SetActive(true);
            _splash.Play();
            yield return new WaitForSeconds(2f);
            ImmediateBonusDestroy();
        }
    }
}
