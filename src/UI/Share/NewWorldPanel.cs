/*
 * Shows a modal for a newly opened episode with share and close buttons; the static Open fetches
 * the panel from PanelsManager, initialises it with the episode id and share action and shows it,
 * unless the start scene is loaded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Share
{
    using Shared.Scripts.Enums;
    using Shared.Scripts.Panels;
    using PanelsManager = global::Shared.Scripts.Panels.PanelsManager;

    public class NewWorldPanel : ModalPanel
    {
        [SerializeField] private Button _shareButton;
        [SerializeField] private Button _closeButton;
        [SerializeField] private EpisodeImage[] _episodeImages;

        private int _episodeId;
        private Action _shareAction;

        public static void Open(int episodeId, Action shareAction)
        {
            if (Shared.Scripts.Game.SceneManager.IsStartSceneLoaded())
            {
                return;
            }

            NewWorldPanel panel = (NewWorldPanel)PanelsManager.Instance.GetPanel(ModalPanelType.NewWorldPanel);
            panel.Init(episodeId, shareAction);
            PanelsManager.Instance.ShowPanel(panel);
        }

        private void Init(int episodeId, Action shareAction)
        {
            _episodeId = episodeId;
            _shareAction = shareAction;

            // Activates only the images whose Id equals the episode id and hides the rest, so with
            // id 3 only an image tagged 3 shows, and with no match none do.
            for (int i = 0; i < _episodeImages.Length; i++)
            {
                _episodeImages[i].GameObject.SetActive(_episodeImages[i].Id == _episodeId);
            }

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnClose);

            _shareButton.onClick.RemoveAllListeners();
            _shareButton.onClick.AddListener(() => { _shareAction.Invoke(); });
        }
    }
}
