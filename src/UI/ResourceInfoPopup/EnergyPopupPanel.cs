using System;
using I2.Loc;
using Lean.Touch;
using Welvalin.Shared.Scripts.Panels;
using TMPro;
using UnityEngine;

namespace Welvalin.UI.ResourceInfoPopup
{
    public class EnergyPopupPanel : PopUpPanel
    {
        [SerializeField] private RectTransform _container;
        [SerializeField] private TextMeshProUGUI _text;

        private Vector3 _anchorPosition;

        public void Init(Vector3 anchorPosition, GameObject popupedObject)
        {
            _anchorPosition = anchorPosition;
            PopupedObject = popupedObject;
        }

        public override void Show(Action<bool> closeCallback)
        {
            _text.text = ScriptLocalization.Main.energy_full;
            var positionOnScreen = Camera.main.WorldToViewportPoint(_anchorPosition);
            _container.anchorMin = positionOnScreen;
            _container.anchorMax = positionOnScreen;
            base.Show(closeCallback);
            LeanTouch.OnFingerDown += CloseOnFingerDown;
        }

        public override void Close(bool isSuccessClose = true)
        {
            LeanTouch.OnFingerDown -= CloseOnFingerDown;
            base.Close(isSuccessClose);
        }

        private void CloseOnFingerDown(LeanFinger finger)
        {
            Close();
        }
    }
}
