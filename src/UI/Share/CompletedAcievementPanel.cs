/*
 * Shows a modal announcing a completed achievement with share and close buttons; the static Open
 * fetches the panel from PanelsManager, hands it the caller's share action and shows it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Share
{
    using Shared.Scripts.Enums;
    using Shared.Scripts.Panels;
    using PanelsManager = global::Shared.Scripts.Panels.PanelsManager;

    public class CompletedAcievementPanel : ModalPanel
    {
        [SerializeField] private Button _shareButton;
        [SerializeField] private Button _closeButton;

        private Action _shareAction;

        public static void Open(Action shareAction)
        {
            // Nothing opens while the start scene is loaded.
            if (Shared.Scripts.Game.SceneManager.IsStartSceneLoaded())
            {
                return;
            }

            CompletedAcievementPanel panel =
                (CompletedAcievementPanel)PanelsManager.Instance.GetPanel(ModalPanelType.CompletedAcievementPanel);
            panel.Init(shareAction);
            PanelsManager.Instance.ShowPanel(panel);
        }

        private void Init(Action shareAction)
        {
            // The share action is stored on the panel and invoked on each share click; handlers
            // are cleared first because the same panel instance is reused.
            _shareAction = shareAction;

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnClose);

            _shareButton.onClick.RemoveAllListeners();
            _shareButton.onClick.AddListener(() => { _shareAction.Invoke(); });
        }
    }
}
