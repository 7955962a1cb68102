/*
 * Shows a text bubble over a world position in one of several styles, each with its own container.
 * Init stores the values; Show picks the matching container, fills and positions it, and hands the
 * style to the animator as an integer. Update keeps the bubble over that position every frame
 * while open or opening. Closing, by animation or by disabling, removes the optional finger-down
 * listener and runs the base close.
 */
using System;
using System.Collections;
using Lean.Touch;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Internal;
using System.Linq;

namespace Welvalin.UI
{
	public class DummyPopUpPanel : PopUpPanel
	{
		[SerializeField] private bool _closeOnFingerDown;
		[SerializeField] private DummyPopupPanelContainer[] _containers;

		private const string AnimatorPopupStyleInteger = "PopupStyle";

		private Vector3 _anchorTransform;

		private Camera _mainCamera;
		private DummyPopupPanelStyle _panelStyle;
		private string _text;
		private DummyPopupPanelContainer _currentContainer;
		private Vector3 _tmpAnchorTransform;

		[Serializable]
		public struct DummyPopupPanelContainer
		{
			public DummyPopupPanelStyle Style;
			public RectTransform RectTransform;
			public TMPro.TextMeshProUGUI Text;
		}

		private Camera MainCamera
		{
			get
			{
				return _mainCamera ?? (_mainCamera = GameObject.Find("MainCamera").GetComponent<Camera>());
			}
		}

		public void Init(string text, Vector3 anchorPosition, GameObject popupedObject, DummyPopupPanelStyle popupPanelStyle = DummyPopupPanelStyle.Big)
		{
			_text = text;
			_tmpAnchorTransform = anchorPosition;
			PopupedObject = popupedObject;
			_panelStyle = popupPanelStyle;
		}

		public override void Show(Action<bool> closeCallback)
		{
			// A container with _panelStyle must exist; otherwise FirstOrDefault returns an empty
			// struct whose Text and RectTransform are null.
			_currentContainer = _containers.FirstOrDefault(x => x.Style == _panelStyle);
			// Update reads only _anchorTransform, so an Init called while the bubble is shown
			// moves it only at the next Show.
			_anchorTransform = _tmpAnchorTransform;
			_currentContainer.Text.text = _text;
			UpdatePosition();
			base.Show(closeCallback);

			if (_closeOnFingerDown)
			{
				LeanTouch.OnFingerDown += ClosePopUpOnFingerDown;
			}
		}

		public override void OnClosed()
		{
			// Resetting the style integer to 0 before the base close leaves the animator without a
			// style until the next Show sets one.
			Animator.SetInteger(AnimatorPopupStyleInteger, 0);
			ClosePopup();
		}

		private void OnDisable()
		{
			ClosePopup();
		}

		protected override IEnumerator WaitForAnimatorInitializationAndShow(Action<bool> closeCallback)
		{
			CloseCallback = closeCallback;
			// If the animator is not initialized yet, the style integer is not set and OnOpened
			// runs directly.
			if (Animator.isInitialized)
			{
				Animator.SetInteger(AnimatorPopupStyleInteger, (int)_panelStyle);
			}
			else
			{
				OnOpened();
			}

			yield return true;
		}

		private void Update()
		{
			if (!IsOpened && !IsOpening)
			{
				return;
			}

			UpdatePosition();
		}

		private void ClosePopUpOnFingerDown(LeanFinger finger)
		{
			Close();
		}

		private void UpdatePosition()
		{
			var positionOnScreen = MainCamera.WorldToViewportPoint(_anchorTransform);
			_currentContainer.RectTransform.anchorMax = positionOnScreen;
			_currentContainer.RectTransform.anchorMin = positionOnScreen;
		}

		private void ClosePopup()
		{
			if (_closeOnFingerDown)
			{
				LeanTouch.OnFingerDown -= ClosePopUpOnFingerDown;
			}
			base.OnClosed();
		}
	}
}
