/*
 * Shows a small popup pinned to a world object, with info, buy and speed-up buttons and a message
 * line, chosen by a list of ContextPopupElement entries. Init stores the configuration, anchor and
 * opener; Show builds the view, positions the panel once and starts listening for touches. A touch
 * that is not over GUI and does not hit this popup's own colliders closes it as unsuccessful.
 */
using Lean.Touch;
using DG.Tweening;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Helpers;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.UI.ContextPopup;
using UnityEngine;
using UnityEngine.UI;
using Welvalin.Shared.Utils;
using System;

namespace Welvalin.UI.ContextPopup
{
    /// <summary>
    /// One entry per visible element: Type picks the control, OnClickHandler runs for buttons and
    /// Text is used only by Message.
    /// </summary>
    public class ContextPopupElement
    {
        public ContextPopupElementType Type;
        public Action OnClickHandler;
        public string Text;
    }

    public class ContextPopup : PopUpPanel
    {
        [SerializeField] private RectTransform _panel;
        [SerializeField] private Button _infoButton;
        [SerializeField] private Button _buyButton;
        [SerializeField] private Button _speedUpButton;
        [SerializeField] private Transform _messageContainer;
        [SerializeField] private TMPro.TextMeshProUGUI _messageText;

        private Camera _uiCamera;
        private RectTransform _rectTransform;
        private Transform _anchor;
        private ContextPopupElement[] _configuration;

        private Camera UiCamera
        {
            get
            {
                // Found by the UICamera tag on first use and cached.
                return _uiCamera ?? (_uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>());
            }
        }

        public void Init(ContextPopupElement[] configuration, Transform anchor, GameObject opener)
        {
            _configuration = configuration;
            _anchor = anchor;
            PopupedObject = opener;
        }

        public void RefreshView(ContextPopupElement[] configuration, GameObject opener)
        {
            // Calls from any object other than the current opener are ignored, so a previous owner
            // cannot rewrite the view.
            if (opener != PopupedObject)
            {
                return;
            }
            // Everything is hidden first, so only types present in the configuration appear; if a
            // type repeats, the last entry's handler and text win.
            _infoButton.gameObject.SetActive(false);
            _buyButton.gameObject.SetActive(false);
            _speedUpButton.gameObject.SetActive(false);
            _messageContainer.gameObject.SetActive(false);

            foreach (var element in configuration)
            {
                switch (element.Type)
                {
                    case ContextPopupElementType.InfoButton:
                        _infoButton.gameObject.SetActive(true);
                        _infoButton.onClick.RemoveAllListeners();
                        _infoButton.onClick.AddListener(() =>
                        {
                            FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
                            element.OnClickHandler();
                            Close();
                        });
                        break;
                    case ContextPopupElementType.BuyButton:
                        _buyButton.gameObject.SetActive(true);
                        _buyButton.onClick.RemoveAllListeners();
                        // Unlike the info and speed-up buttons, buy plays the buy sound and keeps
                        // the popup open.
                        _buyButton.onClick.AddListener(() =>
                        {
                            FMODUnity.RuntimeManager.PlayOneShot(BuyEvent);
                            element.OnClickHandler();
                        });
                        break;
                    case ContextPopupElementType.SpeedUpButton:
                        _speedUpButton.gameObject.SetActive(true);
                        _speedUpButton.onClick.RemoveAllListeners();
                        _speedUpButton.onClick.AddListener(() =>
                        {
                            FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
                            element.OnClickHandler();
                            Close();
                        });
                        break;
                    case ContextPopupElementType.Message:
                        _messageContainer.gameObject.SetActive(true);
                        _messageText.text = element.Text;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public override void Show(Action<bool> closeCallback)
        {
            LeanTouch.OnFingerDown += OnFingerDown;
            RefreshView(_configuration, PopupedObject);
            SetPosition();
            base.Show(closeCallback);
        }

        private void OnFingerDown(LeanFinger leanFinger)
        {
            // Touches over UI are skipped, so taps on this popup's own buttons do not close it
            // before their handlers run.
            if (leanFinger.IsOverGui)
            {
                return;
            }
            // A touch that hits nothing, or hits a collider outside this popup's hierarchy, closes
            // it with isSuccessClose false.
            if (!Physics.Raycast(leanFinger.GetRay(null), out RaycastHit hit) || !TouchHelper.IsChildOf(transform, hit.transform))
            {
                Close(false);
            }
        }

        public override void Close(bool isSuccessClose = true)
        {
            LeanTouch.OnFingerDown -= OnFingerDown;
            base.Close(isSuccessClose);
        }

        private void OnDisable()
        {
            // Also unsubscribes when the object is disabled without Close; removing an absent
            // handler does nothing.
            LeanTouch.OnFingerDown -= OnFingerDown;
        }

        private void SetPosition()
        {
            // Viewport coordinates run from 0 to 1, so setting both anchors to the same point pins
            // the panel there; an anchor at screen center gives (0.5, 0.5). The z depth is dropped
            // on assignment, and since this runs only at Show, the panel does not follow the
            // anchor afterwards.
            var positionOnScreen = UiCamera.WorldToViewportPoint(_anchor.position);
            _panel.anchorMax = positionOnScreen;
            _panel.anchorMin = positionOnScreen;
        }
    }
}
