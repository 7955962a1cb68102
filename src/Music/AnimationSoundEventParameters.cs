/*
 * Sets one named FMOD parameter on an emitter, typically driven from animation events.
 */
using FMODUnity;
using UnityEngine;

namespace Welvalin.Music
{
    public class AnimationSoundEventParameters : MonoBehaviour
    {
        [SerializeField] private StudioEventEmitter _emitter;
        [SerializeField] private string _parameterName;

        public void SetValue(float value)
        {
            _emitter.SetParameter(_parameterName, value);
        }
    }
}
