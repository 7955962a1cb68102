/*
 * Wraps an inspector-configured AdvButtonContent that has no reward label or sprite. Each Init
 * reactivates the object and passes the state change on, and Update advances the content's
 * countdown every frame.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Welvalin.Map.CookingSlots.UI
{
    public class AdvButtonSimple : MonoBehaviour
    {
        [SerializeField] private AdvButtonContent _advButtonContent = new AdvButtonContent();

        /// <summary>
        /// Unity also calls a MonoBehaviour method named Reset when the component is reset in the
        /// editor.
        /// </summary>
        private void Reset()
        {
            gameObject.SetActive(true);
        }
        
        public void Init(UnityAction onAdvShowed, string buttonText = null)
        {
            Reset();
            _advButtonContent.Init(onAdvShowed, buttonText);
        }

        public void InitLimitExceeded(Func<int> timerFunction, Action reinitAction)
        {
            Reset();
            _advButtonContent.InitLimitExceeded(timerFunction, reinitAction);
        }

        public void InitWatched()
        {
            Reset();
            _advButtonContent.InitWatched();
        }

        public void InitNotAvailable()
        {
            Reset();
            _advButtonContent.OnAdvNotAvailable();
        }
        
        protected void Update()
        {
            _advButtonContent.Update();
        }
    }
}
