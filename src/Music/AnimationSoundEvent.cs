/*
 * Lets animation events start or stop one of a list of FMOD emitters by index.
 */
using FMODUnity;
using UnityEngine;

namespace Welvalin.Music
{
    public class AnimationSoundEvent : MonoBehaviour
    {
        [SerializeField] private StudioEventEmitter[] _emitters;

        /// <summary>
        /// Indices outside the array are ignored.
        /// </summary>
        public void Play(int index)
        {
            if (index >= 0 && index < _emitters.Length)
            {
                _emitters[index].Play();
            }
        }

        public void StopSound(int index)
        {
            if (index >= 0 && index < _emitters.Length)
            {
                _emitters[index].Stop();
            }
        }
    }
}
