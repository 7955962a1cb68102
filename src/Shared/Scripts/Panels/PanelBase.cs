/*
 * Base for UI panels that open and close through "Open" and "Close" Animator triggers and track
 * PanelState through Opening, Opened, Closing and Closed. Show activates the object and fires the
 * open trigger. Close fires the close trigger. OnOpened and OnClosed finish each step; they are
 * called here directly only when the Animator is not initialized, and otherwise must be invoked
 * from elsewhere. OnClosed hands the stored success flag to the close callback and then
 * deactivates the panel.
 */
namespace Welvalin.Shared.Scripts.Panels
{
    using Enums;
    using System;
    using System.Collections;
    using UnityEngine;
    using FMODUnity;

    [RequireComponent(typeof(Animator))]
    public class PanelBase : MonoBehaviour
    {
        /// <summary>
        /// A no-op default lets OnClosed call it without a null check; each Show replaces it with
        /// the caller's callback.
        /// </summary>
        public Action<bool> CloseCallback = value => { };
        private bool _isSuccessClose;
        private Animator _animator;
        private const string OpenTrigger = "Open";
        private const string CloseTrigger = "Close";

        public const string BuyEvent = "event:/UI/buy";
        public const string ButtonClickEvent = "event:/UI/button_press";
        public const string ButtonNotAvailableEvent = "event:/UI/button_not_available";

        public virtual PanelType PanelType
        {
            get { return PanelType.Base; }
        }

        protected Animator Animator
        {
            get { return _animator ?? (_animator = GetComponent<Animator>()); }
        }

        public bool IsOpened
        {
            get { return PanelState == PanelState.Opened; }
        }

        public bool IsOpening
        {
            get { return PanelState == PanelState.Opening; }
        }

        public bool IsClosing
        {
            get { return PanelState == PanelState.Closing; }
        }

        public PanelState PanelState { get; private set; }

        public virtual void Show(Action<bool> closeCallback)
        {
            PanelState = PanelState.Opening;
            // Activation has to come first, because Unity refuses to start a coroutine on an
            // inactive GameObject.
            gameObject.SetActive(true);
            
            StartCoroutine(WaitForAnimatorInitializationAndShow(closeCallback));
        }

        public virtual void Close(bool isSuccessClose = true)
        {
            PanelState = PanelState.Closing;
            
            StartCoroutine(WaitForAnimatorInitializationAndClose(isSuccessClose));
        }

        public virtual void OnOpened()
        {
            // A late OnOpened after Close has begun is ignored, so it cannot overwrite the Closing
            // state.
            if (PanelState != PanelState.Opening)
            {
                return;
            }
            PanelState = PanelState.Opened;
        }

        public virtual void OnClosed()
        {
            // The callback runs before deactivation and before the state becomes Closed, so inside
            // it the panel still reports its previous state.
            CloseCallback(_isSuccessClose);
            gameObject.SetActive(false);

            PanelState = PanelState.Closed;
        }

        protected virtual IEnumerator WaitForAnimatorInitializationAndShow(Action<bool> closeCallback)
        {
            // Stored here, so a second Show replaces any callback that has not fired yet.
            CloseCallback = closeCallback;

            if (Animator.isInitialized)
            {
                // Both triggers are cleared first so a leftover trigger from an earlier show or
                // close cannot fire after this one.
                Animator.ResetTrigger(OpenTrigger);
                Animator.ResetTrigger(CloseTrigger);
                Animator.SetTrigger(OpenTrigger);
            }
            else
            {
                // Without an initialized Animator there is no animation to wait for, so opening
                // completes immediately.
                OnOpened();
            }

            // All work happens before this single yield, so it runs synchronously inside
            // StartCoroutine.
            yield return true;
        }

        private IEnumerator WaitForAnimatorInitializationAndClose(bool isSuccessClose = true)
        {
            // Kept for OnClosed, which may run later once the close animation finishes.
            _isSuccessClose = isSuccessClose;

            if (Animator.isInitialized)
            {
                Animator.ResetTrigger(OpenTrigger);
                Animator.ResetTrigger(CloseTrigger);
                Animator.SetTrigger(CloseTrigger);
            }
            else
            {
                OnClosed();
            }

            yield return true;
        }
    }
}
