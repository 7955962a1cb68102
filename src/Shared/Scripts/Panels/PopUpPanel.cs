/*
 * A popup panel identified by its PopUpPanelType that plays popup open and close sounds and
 * remembers which object opened it. Every assignment to PopupedObject moves the old value into
 * PreviousPopupedObject, so HasSameOpener reports whether the last two assignments named the same
 * object. PanelsManager uses that result to decide whether a repeated request toggles the popup
 * closed or restarts it.
 */
namespace Welvalin.Shared.Scripts.Panels
{
    using Shared.Scripts.Enums;
    using UnityEngine;
    using System;
    using FMODUnity;

    public class PopUpPanel : PanelBase
    {
        [SerializeField]
        private global::Shared.Enums.PopUpPanelType _popUpPanelType;

        private GameObject _popupOpener;
        private String _panelOpen = "event:/UI/popup_open";
        private String _panelClose = "event:/UI/popup_close";

        public override PanelType PanelType
        {
            get { return PanelType.PopUp; }
        }

        public global::Shared.Enums.PopUpPanelType PopUpPanelType
        {
            get { return _popUpPanelType; }
        }

        public GameObject PopupedObject
        {
            get
            {
                return _popupOpener;
            }
            set
            {
                // The old value is shifted before the new one is stored: assigning A then A makes
                // HasSameOpener true, while A then B makes it false.
                PreviousPopupedObject = PopupedObject;
                _popupOpener = value;
            }
        }

        private GameObject PreviousPopupedObject { get; set; }

        public override void Show(Action<bool> closeCallback)
        {
            base.Show(closeCallback);
            RuntimeManager.PlayOneShot(_panelOpen);
        }

        public override void Close(bool isSuccessClose = true)
        {
            RuntimeManager.PlayOneShot(_panelClose);
            base.Close(isSuccessClose);
        }

        public bool HasSameOpener()
        {
            // Uses Unity object equality; two null openers also count as the same opener.
            return PopupedObject == PreviousPopupedObject;
        }
    }
}
