/*
 * Guides the player to the episode-one elixir farm on the map once the tutorial's dialog is
 * closed. Init subscribes to DialogComplete and queues a TutorialActivatedMessage and a
 * TutorialEventMessage for this type; these are the message classes that TutorActivatedTrigger and
 * TutorialEventTrigger cast to. The first completed dialog listed in the tutorial info moves the
 * camera to the farm, points the quest arrow at it and then calls Complete.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Dialogs;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Quests.Behaviour;
using Welvalin.Services.DevToDevStatistic;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using System.Linq;
using UnityEngine;

namespace Welvalin.Tutorial.Behaviour
{
    public class EnoughConsumableToBuildElixirFarmTutorial : ITutorialBehaviour
    {
        private TutorialInfo _tutorialInfo;

        public EnoughConsumableToBuildElixirFarmTutorial()
        {
        }

        public TutorialType Type {
            get {
                return TutorialType.EnoughConsumableToBuildElixirFarmTutorial;
            }
        }

        public void Init(TutorialInfo info) {
            _tutorialInfo = info;
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.DialogComplete, DialogCompleteMessageHandler, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new Welvalin.EventSystem.Messages.Tutorial.TutorialEventMessage(Type));
        }

        private bool DialogCompleteMessageHandler(IMessage msg) {
            Welvalin.EventSystem.Messages.Dialogs.DialogCompleteMessage message = (DialogCompleteMessage) msg;
            TutorialInfo.DialogValue dialogInfo = _tutorialInfo.Dialogs.FirstOrDefault(d=>d.DialogId == message.DialogId);
            // Dialogs not listed for this tutorial are ignored, and the listener stays bound.
            if ((dialogInfo == null)) {
                return false;
            }

            var elixirFarmController = MapManager.FindInteractionObjectBaseControllerByAlias(InteractionObjectAlias.ElixirFarmEpisode1);
            // If the farm is not on the map, the camera and arrow steps are skipped, but the
            // tutorial still completes.
            if (elixirFarmController != null) {
                var scrollableCamera = Object.FindObjectOfType<ScrollableCamera>();
                // SkipMoveCameraToNextLevel is set before the camera moves. The quest pop-up is
                // closed only once the camera reaches the farm's icon anchor.
                scrollableCamera.SkipMoveCameraToNextLevel = true;
                scrollableCamera.MoveCameraToTarget(elixirFarmController.IconAnchor, () => {
                    Object.FindObjectOfType<QuestPopUpPanel>().PanelCloseHandler();
                });
                MonoSingleton<QuestArrow>.Instance.Init(elixirFarmController.IconAnchor.position);
                MonoSingleton<QuestArrow>.Instance.Show();
            }
            Complete();
            return false;
        }

        public void Update() {
            
        }

        /// <summary>
        /// Only unsubscribes and reports completion; no TutorialCompleteMessage is queued here.
        /// </summary>
        public void Complete() {
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.DialogComplete, DialogCompleteMessageHandler, ListenerPriority.MiddleLevel);
            OnAfterComplete(_tutorialInfo);
        }

        public void OnAfterComplete(TutorialInfo info) {
            MonoSingleton<DevToDevController>.Instance.SendTutorialCompleteCustomEvent(info.Id);
        }
    }
}
