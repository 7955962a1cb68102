using System.Linq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Dialogs;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Utils;

namespace Welvalin.Tutorial.Behaviour
{
    public class LaunchBallAndUsePaddleTutorial : ITutorialBehaviour
    {
        private TutorialInfo _tutorialInfo;

        public TutorialType Type => TutorialType.LaunchBallAndUsePaddleTutorial;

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

            var isLast = dialog == _tutorialInfo.Dialogs.Last();
            var animation = MonoSingleton<TutorialController>.Instance.GetInteractableObjectBase(dialog.AnimationId, () =>
            {
                if (isLast)
                {
                    Complete();
                }
            });

            if (animation == null && isLast)
            {
                Complete();
            }

            return false;
        }
    }
}
