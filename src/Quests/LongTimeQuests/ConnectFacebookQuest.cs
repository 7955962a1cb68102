/*
 * A long-time quest that is completed when the player links a Facebook account. BindListener first
 * checks the locally stored connection flag, so a Started or Opening quest that is already
 * connected finishes at once and subscribes to nothing. Otherwise it listens for
 * social-network-connected and tutorial-activated messages. A Facebook connection message finishes
 * the quest, while activating the Facebook tutorial ends a Started quest as Finished or Closed
 * depending on the connection flag. Both handlers remove both listeners. GoToTarget opens the
 * Facebook connect modal instead of navigating on the map.
 */
using Welvalin.App.Server.Managers;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Quests.Behaviour;
using Welvalin.Quests.Enums;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using Welvalin.UI.Facebook;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.Quests.LongTimeQuests
{
    /// <summary>
    /// Квест по авторизации в Facebook
    /// </summary>
    public class ConnectFacebookQuest : LongTimeQuest
    {
        public ConnectFacebookQuest()
        {
            // The category tags the quest in its JSON and is also returned as the sprite name.
            Category = LongTimeQuestCategory.ConnectFacebook;
        }

        public override bool GetQuestProgressState(out float value, out float maxValue)
        {
            // This quest has no numeric progress: both values are -1, and false is returned
            // whatever the QuestState is.
            value = -1;
            maxValue = -1;
            return false;
        }

        public override void GoToTarget()
        {
            // If a quest pop-up exists in the scene, its open-panel click handler runs before the
            // Facebook modal is shown; if there is none, this step is skipped.
            QuestPopUpPanel popUpPanel = Object.FindObjectOfType<QuestPopUpPanel>();
            if (popUpPanel != null)
            {
                popUpPanel.OpenPanelClickHandler();
            }

            // The cast requires the panel registered under FacebookConnect to be a
            // FacebookConnectModal. Init runs before ShowPanel so the modal is prepared before it
            // is displayed.
            FacebookConnectModal panel = (FacebookConnectModal) PanelsManager.Instance.GetPanel(ModalPanelType.FacebookConnect);
            panel.Init();
            PanelsManager.Instance.ShowPanel(panel);
        }

        /// <summary>
        /// Map-episode navigation does nothing for this quest.
        /// </summary>
        public override void GoToTarget(EpisodeSceneController episode)
        {
        }

        public override string GetQuestSpriteName()
        {
            return Category.ToString();
        }

        public override void BindListener()
        {
            // An active quest is finished immediately if Facebook is already connected, without
            // waiting for a connection message.
            if (QuestState == QuestState.Started 
                || QuestState == QuestState.Opening)
            {
                if (RequestsManager.Instance.LocalDataManager.IsFbConnected())
                {
                    QuestState = QuestState.Finished;
                }
            }

            // Finished and Closed quests subscribe to nothing; this includes a quest finished by
            // the check just above.
            if (QuestState == QuestState.Finished || QuestState == QuestState.Closed)
                return;


            MessagingSystem.Instance.AddListener(MessageType.SocialNetworkConnected,
                HandleSocialNetworkConnectedMessage);

            MessagingSystem.Instance.AddListener(MessageType.TutorialActivated, HandleTutorialActivatedMessage);
        }

        public override bool IsCanBeAutofinished()
        {
            // Auto-finish eligibility depends only on the local Facebook connection flag, not on
            // QuestState.
            return RequestsManager.Instance.LocalDataManager.IsFbConnected();
        }

        private bool HandleTutorialActivatedMessage(IMessage msg)
        {
            if (QuestState != QuestState.Started)
                return false; //обрабатываем только активные квесты
            TutorialActivatedMessage message = (TutorialActivatedMessage) msg;
            if (message.TutorialType != TutorialType.FacebookTutorial)
                return false; //обрабатываем только тутор этого квеста

            // Activating the Facebook tutorial ends the quest either way: Finished if the account
            // is connected, otherwise Closed.
            QuestState = RequestsManager.Instance.LocalDataManager.IsFbConnected()
                ? QuestState.Finished
                : QuestState.Closed;
            // Both listeners are removed, so the resolved quest reacts to no further messages.
            MessagingSystem.Instance.RemoveListener(MessageType.SocialNetworkConnected,
                HandleSocialNetworkConnectedMessage);
            MessagingSystem.Instance.RemoveListener(MessageType.TutorialActivated, HandleTutorialActivatedMessage);

            return false;
        }


        private bool HandleSocialNetworkConnectedMessage(IMessage msg)
        {
            // Pending, Finished and Closed quests ignore connections; other states go on to the
            // network check.
            if (QuestState == QuestState.Pending || QuestState == QuestState.Finished ||
                QuestState == QuestState.Closed)
                return false;
            SocialNetworkConnectedMessage message = (SocialNetworkConnectedMessage) msg;
            // Connections to other social networks leave the quest unchanged.
            if (message.SocialNetwork != Welvalin.Enums.SocialNetworkType.Facebook)
                return false;

            QuestState = QuestState.Finished;
            MessagingSystem.Instance.RemoveListener(MessageType.SocialNetworkConnected,
                HandleSocialNetworkConnectedMessage);
            
            MessagingSystem.Instance.RemoveListener(MessageType.TutorialActivated, HandleTutorialActivatedMessage);

            return false;
        }
    }
}
