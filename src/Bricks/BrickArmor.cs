/*
 * Gives a brick timed armor that caps each non-pure hit at a set value. SetArmor starts or
 * refreshes it, and LateUpdate counts the duration down except while the level is paused. The
 * armor ends on timeout or when the owning brick raises OnDestroing, and either way the effect
 * animator's UnderArmor bool is cleared.
 */
using UnityEngine;

namespace Welvalin.Bricks
{
    public class BrickArmor : MonoBehaviour
    {
        private const string UnderArmorTrigger = "UnderArmor";

        [SerializeField] private Animator _effectsAnimator;

        private bool _isArmored;

        private float _armorDuration;
        private int _armorValue;

        private Brick _brick;

        private Brick Brick => _brick ?? (_brick = transform.GetComponentInParent<Brick>());

        public int AbsorbDamage(int damage)
        {
            // Example: an armor value of 2 turns a 5-point hit into 2 and leaves a 1-point hit at
            // 1.
            return _isArmored ? System.Math.Min(_armorValue, damage) : damage;
        }

        public bool IsUnderArmor()
        {
            return _isArmored;
        }

        public void SetArmor(float armorDuration, int armorValue)
        {
            _armorDuration = armorDuration;
            _armorValue = armorValue;

            // Re-arming while the armor is active only replaces duration and value, because the
            // effect bool is already set.
            if (_isArmored)
            {
                return;
            }

            _isArmored = true;
            _effectsAnimator.SetBool(UnderArmorTrigger, true);
        }

        private void OnEnable()
        {
            Brick.OnDestroing += OnBrickDestroying;
        }

        private void LateUpdate()
        {
            if (!_isArmored || Brick.Level.Paused)
            {
                return;
            }

            _armorDuration -= Time.deltaTime;

            if (_armorDuration <= 0)
            {
                _isArmored = false;
                _effectsAnimator.SetBool(UnderArmorTrigger, false);
            }
        }

        private void OnDisable()
        {
            Brick.OnDestroing -= OnBrickDestroying;
        }

        private void OnBrickDestroying()
        {
            _isArmored = false;
            _effectsAnimator.SetBool(UnderArmorTrigger, false);
        }
    }
}
