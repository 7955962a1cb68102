/*
 * Switches one pillar between default, sticky and shooting visuals and exposes its ice-trail and
 * sticky-flash particle systems.
 */
using UnityEngine;

namespace Paddle
{
    public class PaddlePillar : MonoBehaviour
    {
        [SerializeField]
        private GameObject _default;

        [SerializeField]
        private GameObject _sticky;

        [SerializeField]
        private GameObject _shooting;

        [SerializeField]
        private ParticleSystem _icePath;

        [SerializeField] 
        private ParticleSystem _stickyFlash;

        private bool _isSticky;

        private bool _isShooting;

        public ParticleSystem IcePath => _icePath;

        public ParticleSystem StickyFlash => _stickyFlash;

        /// <summary>
        /// Both setters write _default, so whichever was set last decides whether the default
        /// visual shows.
        /// </summary>
        public bool IsSticky
        {
            set
            {
                _isSticky = value;
                _default.SetActive(!_isSticky);
                _sticky.SetActive(_isSticky);
            }
        }

        /// <summary>
        /// Setting false shows the default visual and hides the shooting one, even while the sticky
        /// visual is active.
        /// </summary>
        public bool IsShooting
        {
            set
            {
                _isShooting = value;
                _default.SetActive(!_isShooting);
                _shooting.SetActive(_isShooting);
            }
        }

    }
     
}
