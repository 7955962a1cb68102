using System.Linq;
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
using UnityEngine;

namespace Welvalin.Tutorial.Behaviour
{
    public class FarmAndQuestPanelTutorial : ITutorialBehaviour
    {
        private TutorialInfo _tutorialInfo;

        public TutorialType Type => TutorialType.FarmAndQuestPanelTutorial;

        public void Init(TutorialInfo info)
        {
            _tutorialInfo = info;
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.DialogComplete, DialogCompleteMessageHandler, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));
        }

        public void Complete()
        {
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.DialogComplete, DialogCompleteMessageHandler, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialCompleteMessage(Type));
            OnAfterComplete(_tutorialInfo);
        }

        public void OnAfterComplete(TutorialInfo info)
        {
            MonoSingleton<DevToDevController>.Instance.SendTutorialCompleteCustomEvent(info.Id);
        }

        private bool DialogCompleteMessageHandler(IMessage msg)
        {
            var message = (DialogCompleteMessage) msg;
            var dialog = _tutorialInfo.Dialogs.FirstOrDefault(d => d.DialogId == message.DialogId);
            if (dialog == null)
            {
                return false;
            }

            if (dialog == _tutorialInfo.Dialogs.First())
            {
                var farmController = MapManager.FindInteractionObjectBaseControllerByAlias(InteractionObjectAlias.ElixirFarmEpisode1);
                if (farmController != null)
                {
                    Object.FindObjectOfType<ScrollableCamera>().MoveCameraToTarget(farmController.IconAnchor, () => { });
                    MonoSingleton<QuestArrow>.Instance.Init(farmController.IconAnchor.position);
                    MonoSingleton<QuestArrow>.Instance.Show();
                }
            }

            if (dialog == _tutorialInfo.Dialogs.Last())
            {
                Object.FindObjectOfType<QuestPopUpPanel>().OpenPanelClickHandler();
                Complete();
            }

            return false;
        }
    }
}
