/*
 * Asks for confirmation before quitting the application. Show does nothing while touch input is
 * disabled or when PanelsManager returns no panel; otherwise it wires the buttons and displays the
 * modal. Close and cancel both just close it, and OK quits.
 */
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PanelsManager = Shared.Scripts.Panels.PanelsManager;

namespace Welvalin.UI
{
	public class ExitModal : ModalPanel
	{
		[SerializeField] private Button _okButton;
		[SerializeField] private Button _cancelButton;
		[SerializeField] private Button _closeButton;

		public static void Show()
		{
			if (App.TouchInputSwitcher.IsDisabled())
			{
				return;
			}
			var panel = (ExitModal)PanelsManager.Instance.GetPanel(ModalPanelType.ExitModal);
			if (panel == null)
			{
				return;
			}

			panel.Init();
			PanelsManager.Instance.ShowPanel(panel);
		}

		public void Init()
		{
			_closeButton.onClick.RemoveAllListeners();
			_closeButton.onClick.AddListener(() =>
			{
				FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
				Close();
			});

			_cancelButton.onClick.RemoveAllListeners();
			_cancelButton.onClick.AddListener(() =>
			{
				FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
				Close();
			});

			_okButton.onClick.RemoveAllListeners();
			_okButton.onClick.AddListener(() =>
			{
				FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
				// Application.Quit has no effect in the Unity editor.
				Application.Quit();
			});
		}
	}
}
