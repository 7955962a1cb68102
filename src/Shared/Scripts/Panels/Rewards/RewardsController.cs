/*
 * Hands out pending player rewards whenever a dialog finishes or there was no dialog to show. Each
 * of the two messages takes at most one reward. The reward is dequeued from the player, and the
 * level controller with its level id is looked up in the episode scene. A flying-resource effect
 * is then spawned from that level's transform for each positive amount, and the reward is
 * committed with TakeReward.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.FlyingResources;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Panels.Rewards
{
    public class RewardsController : MonoBehaviour
    {
        private void OnEnable()
        {
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.DialogNothingToShow, MessageHandler, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.DialogComplete, MessageHandler, ListenerPriority.MiddleLevel);
        }

        private void OnDisable()
        {
            // Removal must use the same message type, handler and priority as the registration in
            // OnEnable.
            if (MonoSingleton<MessagingSystem>.Instance != null)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.DialogNothingToShow, MessageHandler, ListenerPriority.MiddleLevel);
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.DialogComplete, MessageHandler, ListenerPriority.MiddleLevel);
            }
        }

        private bool MessageHandler(IMessage message)
        {
            if (Game.Player.RewardToTakeCount <= 0)
                return false;

            var rtt = Game.Player.TakeNextReward();

            var episodeSceneController = FindObjectOfType<EpisodeSceneController>();
            var result = episodeSceneController.LevelControllers.TryGetValue(rtt.LevelId, out var levelController);
            if (!result || levelController == null)
                return false;

            var transform = levelController.transform;

            foreach (var reward in rtt.Rewards)
            {
                // Zero or negative amounts spawn no effect.
                if (reward.Value > 0)
                    MonoSingleton<FlyingResourcesManager>.Instance.Spawn(reward.Value, reward.ResourceType, transform);
            }

            Game.Player.TakeReward(rtt);

            return false;
        }
    }
}
