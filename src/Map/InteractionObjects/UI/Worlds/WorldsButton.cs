/*
 * Shows or hides a button that opens the worlds modal, deciding each time a scene-loaded message
 * arrives while the component is enabled. The button is available past the first episode or once
 * the portal works. While it is unavailable, the component also listens for portal state changes,
 * so the button appears as soon as the portal starts working. The scene controller and portal are
 * found lazily and cached.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Map.InteractionObjects.Models.Portal;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;

namespace Welvalin.Map.InteractionObjects.UI.Worlds
{
    public class WorldsButton : MonoBehaviour
    {
        [SerializeField] private Button _button;

        private EpisodeSceneController _episodeSceneController;
        public EpisodeSceneController EpisodeSceneController
        {
            // The scene search runs only until a controller is found; after that the cached
            // reference is returned.
            get { return _episodeSceneController ?? (_episodeSceneController = FindObjectOfType<EpisodeSceneController>()); }
        }

        private PortalModel _portalModel;
        public PortalModel PortalModel
        {
            get { return _portalModel ?? (_portalModel = FindObjectOfType<PortalModel>()); }
        }

        private bool _isEnabled;

        private bool OnSceneLoaded(IMessage message)
        {
            // && binds tighter than ||, so this reads as episode > 1, or a portal that exists and
            // is working.
            _isEnabled = EpisodeSceneController.EpisodeId > 1 ||
                         PortalModel != null && PortalModel.IsWorking();

            // The state-change subscription is made only while the button is unavailable, and
            // OnDisable undoes it under the same condition.
            if (!_isEnabled && PortalModel != null)
            {
                PortalModel.OnStateChanged += PortalModelOnOnStateChanged;
            }

            if (_isEnabled)
            {
                ShowButton();
            }
            else
            {
                HideButton();
            }

            return false;
        }

        private void OnEnable()
        {
            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.SceneLoaded,
                OnSceneLoaded);
        }

        private void OnDisable()
        {
            if (MonoSingleton<MessagingSystem>.Instance != null)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(
                    MessageType.SceneLoaded,
                    OnSceneLoaded);
            }

            if (!_isEnabled && PortalModel != null)
            {
                PortalModel.OnStateChanged -= PortalModelOnOnStateChanged;
            }
        }

        /// <summary>
        /// The state argument is ignored. _isEnabled is left false, so OnDisable's matching
        /// condition still unsubscribes.
        /// </summary>
        private void PortalModelOnOnStateChanged(int i)
        {
            if (PortalModel.IsWorking())
            {
                ShowButton();
            }
        }

        private void ShowButton()
        {
            _button.gameObject.SetActive(true);
            // Clearing before adding keeps repeated ShowButton calls from opening the modal more
            // than once per click.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot("event:/UI/button_press");
                WorldsModal modal = (WorldsModal)MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.GetPanel(ModalPanelType.Worlds);
                modal.Init();
                MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(modal);
            });
        }

        private void HideButton()
        {
            _button.gameObject.SetActive(false);
        }
    }
}
