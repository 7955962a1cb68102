/*
 * Plays one of four FMOD one-shot events at this object's position, for calls from animation
 * events.
 */
using FMODUnity;
using UnityEngine;

namespace Welvalin.Music
{
    public class MarketSoundEventsController : MonoBehaviour
    {
        [SerializeField, EventRef] private string _boxes;
        [SerializeField, EventRef] private string _tube;
        [SerializeField, EventRef] private string _wood;
        [SerializeField, EventRef] private string _squeak;

        private bool _isInit;
        private Vector3 _position;

        /// <summary>
        /// The position is read from the transform on first use and cached, so later movement of
        /// the object does not change where the sounds play.
        /// </summary>
        private Vector3 Position
        {
            get
            {
                if (!_isInit)
                {
                    _isInit = true;
                    _position = transform.position;
                }

                return _position;
            }
        }

        public void PlayBoxesSound()
        {
            RuntimeManager.PlayOneShot(_boxes, Position);
        }

        public void PlayTubeSound()
        {
            RuntimeManager.PlayOneShot(_tube, Position);
        }

        public void PlayWoodSound()
        {
            RuntimeManager.PlayOneShot(_wood, Position);
        }

        public void PlaySqueakSound()
        {
            RuntimeManager.PlayOneShot(_squeak, Position);
        }
    }
}
