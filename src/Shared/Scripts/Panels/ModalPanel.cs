/*
 * A modal dialog panel that adds FMOD open and close sounds on top of PanelBase's animated show
 * and close. Cancelling goes through OnCancel: OnClose plays a click and starts a close with
 * success set to false, then the optional OnCancelAction runs. Both the Escape key and, when
 * enabled, a click that lands on the panel's own background trigger that path.
 */
namespace Welvalin.Shared.Scripts.Panels
{
    using System;
    using Welvalin.Shared.Scripts.Enums;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using FMODUnity;

    public class ModalPanel : PanelBase, IPointerClickHandler
    {
        [SerializeField]
        private ModalPanelType _modalPanelType;

        /// <summary>
        /// Only a click whose raycast hit is this panel's own GameObject counts, so clicks on child
        /// controls never close it.
        /// </summary>
        [SerializeField]
        private bool _closeOnBackgroundClick = true;

        private const string PanelOpen = "event:/UI/panel_open";
        private const string PanelClose = "event:/UI/panel_close";

        protected Action OnCancelAction { get; set; }

        public override PanelType PanelType
        {
            get { return PanelType.Modal; }
        }

        public ModalPanelType ModalPanelType
        {
            get { return _modalPanelType; }
        }

        public override void Show(Action<bool> closeCallback)
        {
            base.Show(closeCallback);

            RuntimeManager.PlayOneShot(PanelOpen);
        }
        
        public override void Close(bool isSuccessClose = true)
        {
            RuntimeManager.PlayOneShot(PanelClose);
            base.Close(isSuccessClose);
        }

        public virtual void OnClose()
        {
            RuntimeManager.PlayOneShot(ButtonClickEvent);
            // false reaches the close callback through PanelBase.OnClosed, marking the close as
            // unsuccessful.
            Close(false);
        }

        public void OnCancel()
        {
            // OnCancelAction runs right after the close has started, not after the closing
            // animation finishes.
            OnClose();
            if (OnCancelAction != null)
            {
                OnCancelAction();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_closeOnBackgroundClick)
            {
                if (eventData.pointerCurrentRaycast.gameObject == gameObject)
                {
                    OnCancel();
                }
            }
        }

        protected virtual void Update()
        {
            // Checked every frame while the panel's GameObject is active.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnCancel();
            }
        }
    }
}
