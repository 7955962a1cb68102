/*
 * Plays one of two optional FMOD one-shot events at this object's position, for calls from
 * animation events.
 */
using FMODUnity;
using UnityEngine;

namespace Welvalin.Music
{
    public class MusicAnimationEvent : MonoBehaviour
    {
        [SerializeField, EventRef] private string _event1;
        [SerializeField, EventRef] private string _event2;

        private Transform _transform;
        private Transform Transform
        {
            // Caches the transform on first access.
            get { return _transform ?? (_transform = transform); }
        }

        private bool _isInit;
        private Vector3 _position;

        /// <summary>
        /// The world position is captured on first use and reused, so later movement is ignored.
        /// </summary>
        private Vector3 Position
        {
            get
            {
                if (!_isInit)
                {
                    _isInit = true;
                    _position = Transform.position;
                }

                return _position;
            }
        }

        public void PlaySound()
        {
            // An unassigned event path is skipped instead of being passed to FMOD.
            if (!string.IsNullOrEmpty(_event1))
            {
                RuntimeManager.PlayOneShot(_event1, Position);
            }
        }

        public void PlaySound2()
        {
            if (!string.IsNullOrEmpty(_event2))
            {
                RuntimeManager.PlayOneShot(_event2, Position);
            }
        }
    }
}
