/*
 * Drives a speaking character's text bubble through Animator triggers. The text is staged in
 * ShowText and only written to the label when the open or shake step reports back, and that step
 * then raises OnTextShowed. Close keeps its callback until OnClose runs it.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using Welvalin.Shared.Library;
using TMPro;

namespace Welvalin.Dialogs
{
	public class Character : MonoBehaviour
	{
		private const string OpenTrigger = "Open";
		private const string ShakeTrigger = "Shake";
		private const string CloseTrigger = "Close";

		private Action _closeCallback;
		
		[SerializeField]
		private TextMeshProUGUI _text;
		[SerializeField]
		private Animator _animator;

		private string _targetText;

		public QAction OnTextShowed = new QAction();

		public QAction OnStartEvent = new QAction();

		public bool IsOpen { get; private set; }

		public void ShowText(string text)
		{
			// An already open character shakes instead of reopening. Either way the label stays
			// empty until OnOpen or OnShake writes `_targetText`.
			_animator.SetTrigger(IsOpen ? ShakeTrigger : OpenTrigger);
			_targetText = text;
			_text.text = string.Empty;
		}

		[UsedImplicitly]
		public void Close(Action closeCallback)
		{
			_closeCallback = closeCallback;
			_animator.SetTrigger(CloseTrigger);
		}

		[UsedImplicitly]
		public void OnOpen()
		{
			IsOpen = true;
			_text.text = _targetText;
			OnTextShowed.Invoke();
		}

		[UsedImplicitly]
		public void OnShake()
		{
			_text.text = _targetText;
			OnTextShowed.Invoke();
		}

		[UsedImplicitly]
		public void OnStart()
		{
			OnStartEvent.Invoke();
		}

		[UsedImplicitly]
		public void OnClose()
		{
			IsOpen = false;

			// The callback is cleared after use, so repeated OnClose calls run it only once per
			// Close.
			if (_closeCallback != null)
			{
				_closeCallback();
				_closeCallback = null;
			}
		}
	}
}
