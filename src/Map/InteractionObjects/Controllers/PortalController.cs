using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.InteractionObjects.Models.Portal;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Controllers
{
    public class PortalController : MonoBehaviour
    {
        [SerializeField] private PortalModel _portalModel;

        private void OnEnable()
        {
            MessagingSystem.Instance.AddListener(MessageType.InteractiveObjectBuilded, OnInteractiveObjectBuilded);
        }

        private void Start()
        {
            Refresh();
        }

        private void OnDisable()
        {
            if (MessagingSystem.Instance != null)
            {
                MessagingSystem.Instance.RemoveListener(MessageType.InteractiveObjectBuilded, OnInteractiveObjectBuilded);
            }
        }

        private bool OnInteractiveObjectBuilded(IMessage message)
        {
            Refresh();
            return false;
        }

        private void Refresh()
        {
            _portalModel.Refresh();
            var episodeId = FindObjectOfType<EpisodeSceneController>().EpisodeId;
            int lastState;
            if (Game.MapManager.PortalStates.TryGetValue(episodeId, out lastState) && lastState < _portalModel.State && _portalModel.IsWorking())
            {
                MessagingSystem.Instance.EnqueueMessage(new PortalCompletedMessage(episodeId));
            }
            Game.MapManager.PortalStates[episodeId] = _portalModel.State;
        }
    }
}
