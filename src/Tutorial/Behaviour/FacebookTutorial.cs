/*
 * Prompts the player to connect Facebook and finishes when a Facebook connection message arrives.
 * Init shows the FacebookConnect modal if the panel manager has one and subscribes to
 * SocialNetworkConnected. The handler calls Complete, which unsubscribes and sends the analytics
 * completion event. Init, Complete and OnAfterComplete each first check
 * FacebookService.IsAvailable and do nothing when it returns false.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Services;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using Welvalin.UI.Facebook;
using Shared.Scripts.Panels;
namespace Welvalin.Tutorial.Behaviour
{
    public class FacebookTutorial : ITutorialBehaviour
    {
        private TutorialInfo _tutorialInfo;

        public FacebookTutorial()
        {
        }

        public TutorialType Type {
            get {
                return TutorialType.FacebookTutorial;
            }
        }

        public void Init(TutorialInfo info) {
            // Returning here leaves _tutorialInfo unset and no listener bound, so nothing later
            // reports completion.
            if (!MonoSingleton<FacebookService>.Instance.IsAvailable())
            {
                return;
            }
            
            _tutorialInfo = info;
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.SocialNetworkConnected, SocialNetworkConnectedHandler, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));
            // A missing panel skips the modal, but the tutorial stays active and keeps waiting for
            // a connection.
            var panel = MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType.FacebookConnect);
            if (panel != null)
            {
                var facebookConnect = (FacebookConnectModal) panel;
                facebookConnect.Init();
                MonoSingleton<PanelsManager>.Instance.ShowPanel(facebookConnect, null);
            }
        }

        public void Update() {
        }

        public void Complete() {
            if (!MonoSingleton<FacebookService>.Instance.IsAvailable())
            {
                return;
            }
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.SocialNetworkConnected,
                SocialNetworkConnectedHandler, ListenerPriority.MiddleLevel);
            OnAfterComplete(_tutorialInfo);
        }

        public void OnAfterComplete(TutorialInfo info) {
            if (!MonoSingleton<FacebookService>.Instance.IsAvailable())
            {
                return;
            }
            MonoSingleton<DevToDevController>.Instance.SendTutorialCompleteCustomEvent(info.Id);
        }

        private bool SocialNetworkConnectedHandler(IMessage message)
        {
            var msg = (SocialNetworkConnectedMessage) message;
            // Connections to other networks are ignored, and the listener stays bound.
            if (msg.SocialNetwork == Enums.SocialNetworkType.Facebook) {
                Complete();
            }

            return false;
        }
    }
}
