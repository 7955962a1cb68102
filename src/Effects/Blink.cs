/*
 * Fires the Animator's Blink trigger repeatedly, counting a random delay down each frame and
 * drawing a new delay after every blink.
 */
using UnityEngine;

namespace Effects
{
    [RequireComponent(typeof(Animator))]
    public class Blink : MonoBehaviour
    {
        private const string BlinkTrigger = "Blink";

        private Animator _animator;
        private float _delay;

        private Animator Animator => _animator ?? (_animator = GetComponent<Animator>());

        private void Start()
        {
            _delay = GetNextDelay();
        }

        private void Update()
        {
            _delay -= Time.deltaTime;
            if (_delay > 0)
            {
                return;
            }

            Animator.SetTrigger(BlinkTrigger);
            _delay = GetNextDelay();
        }

        /// <summary>
        /// Draws 0 to 10 seconds and redraws anything up to 1, such as 0.5, so delays always fall
        /// above 1 second.
        /// </summary>
        private float GetNextDelay()
        {
            var delay = Random.value * 10;
            return delay > 1 ? delay : GetNextDelay();
        }
    }
}
