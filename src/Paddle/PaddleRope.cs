/*
 * Switches the rope between default, sticky, shooting and hit visuals and drives the hit flag on
 * the rope and pillar animators. Paddle reads IsHitted to lock out drawing and triggers the
 * exposed default and shooting animators.
 */
using UnityEngine;

namespace Paddle
{
    public class PaddleRope : MonoBehaviour
    {
        private static readonly int IsHittedAction = Animator.StringToHash("IsHitted");
        
        [SerializeField]
        private GameObject _default;

        [SerializeField]
        private GameObject _sticky;

        [SerializeField]
        private GameObject _shooting;

        [SerializeField]
        private GameObject _hitted;

        [SerializeField]
        private Animator _defaultRopeAnimator;

        [SerializeField]
        private Animator _shootingRopeAnimator;


        [SerializeField]
        private Animator _hittedRomeAnimator;

        [SerializeField]
        private Animator _leftPilarAnimator;

        [SerializeField]
        private Animator _rightPilarAnimator;
        
        /// <summary>
        /// Serialized, so the hit state can start already set from the scene; it is read through
        /// IsHitted.
        /// </summary>
        [SerializeField]
        private bool _isHitted;

        private bool _isSticky;

        private bool _isShooting;

        /// <summary>
        /// While the rope is hit, turning sticky on is ignored; turning it off still applies and
        /// hides the hit visual.
        /// </summary>
        public bool IsSticky
        {
            private get { return _isSticky; }
            set
            {
                if (IsHitted)
                {
                    if (value)
                    {
                        return;
                    }

                    
                }

                _isSticky = value;
                _default.SetActive(!IsSticky);
                _sticky.SetActive(IsSticky);
                _hitted.SetActive(false);
            }
        }

        /// <summary>
        /// Follows the same rule as IsSticky: shooting cannot be switched on while the rope is hit.
        /// </summary>
        public bool IsShooting
        {
            private get { return _isShooting; }
            set
            {
                
                if (IsHitted)
                {
                    if (value)
                    {
                        return;
                    }

                    
                    
                }

                _isShooting = value;
                _default.SetActive(!IsShooting);
                _shooting.SetActive(IsShooting);
                _hitted.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the hit visual and hides the shooting one; the default visual shows only when the
        /// rope is neither hit nor sticky. Each animator gets IsHitted set to hit and not sticky,
        /// so a sticky rope never plays the hit state. Animators not yet initialized are skipped.
        /// </summary>
        public bool IsHitted
        {
            get { return _isHitted; }
            set
            {
                _isHitted = value;
                _default.SetActive(!IsHitted && !IsSticky);
                _shooting.SetActive(false);
                _hitted.SetActive(IsHitted);
                
                if (_hittedRomeAnimator.isInitialized)
                {
                    _hittedRomeAnimator.SetBool(IsHittedAction, IsHitted && !IsSticky);
                }
                
                if (_leftPilarAnimator.isInitialized)
                {
                    _leftPilarAnimator.SetBool(IsHittedAction, IsHitted && !IsSticky);
                }
                
                if (_rightPilarAnimator.isInitialized)
                {
                    _rightPilarAnimator.SetBool(IsHittedAction, IsHitted && !IsSticky);
                }
            }
        }

        public Animator DefaultRopeAnimator => _defaultRopeAnimator;

        public Animator ShootingRopeAnimator => _shootingRopeAnimator;
    }
}
