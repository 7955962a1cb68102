/*
 * Offers Android text sharing after game events. Start subscribes to portal-completed and
 * achievement-completed messages. The handlers open a panel and pass it a callback, and that
 * callback builds a share message and sends it through an Android ACTION_SEND intent. OnDisable
 * removes both listeners with the same type, handler and priority they were added with. Share can
 * also be called directly with any IBaseMessage.
 */
using Welvalin.App.NativeSharing.Messages;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Welvalin.UI.Share;
using System.Collections;
using UnityEngine;

namespace Welvalin.App.NativeSharing
{
    public class NativeSharingManager : MonoSingleton<NativeSharingManager>
    {
        private void Start()
        {
            MessagingSystem.Instance.AddListener(Welvalin.EventSystem.Messages.MessageType.PortalCompleted,
                PortalCompletedHandler, ListenerPriority.MiddleLevel);
            MessagingSystem.Instance.AddListener(Welvalin.EventSystem.Messages.MessageType.AchievmentComplete,
                AchievmentCompleteHandler, ListenerPriority.MiddleLevel);
        }

        /// <summary>
        /// Opens the achievement panel only when the achievement says it needs sharing. Sharing
        /// itself happens later, when the panel runs its callback. Both handlers return false in
        /// every case.
        /// </summary>
        private bool AchievmentCompleteHandler(IMessage message)
        {
            var achievmentCompletedMessage = (EventSystem.Messages.AchievmentCompleteMessage)message;


            if (achievmentCompletedMessage.Achievment.NeedShare())
            {
                CompletedAcievementPanel.Open(() =>
                {
                    Share(new AchievementCompletedMessage());
                });
            }
            
            return false;
        }

        private bool PortalCompletedHandler(IMessage message)
        {
            var portalCompletedMessage = (PortalCompletedMessage)message;
            // The panel is about the world after the finished portal. For example, finishing
            // episode 2 checks whether settings exist for episode 3 and passes 3 to the panel. If
            // there are no settings for the next episode, nothing opens.
            var nextEpisodeId = portalCompletedMessage.EpisodeId + 1;
            if (MapManager.SettingsController.IsEpisodeSettingsExists(nextEpisodeId))
            {
                NewWorldPanel.Open(nextEpisodeId, () =>
                {
                    Share(new NewWorldOpenedMessage());
                });
            }

            return false;
        }

        private void OnDisable()
        {
            // The messaging singleton may already be gone when this object is disabled during
            // teardown. Removal is then skipped rather than dereferencing null.
            if (MessagingSystem.Instance == null)
            {
                return;
            }
            MessagingSystem.Instance.RemoveListener(Welvalin.EventSystem.Messages.MessageType.PortalCompleted,
                PortalCompletedHandler, ListenerPriority.MiddleLevel);
            MessagingSystem.Instance.RemoveListener(Welvalin.EventSystem.Messages.MessageType.AchievmentComplete,
                AchievmentCompleteHandler, ListenerPriority.MiddleLevel);
        }

        public void Share(IBaseMessage message)
        {
            // The message text is built now, but the intent is sent from a coroutine after the
            // current frame ends.
            StartCoroutine(ShareTextMessage(message.BuildMessage()));
        }

        private IEnumerator ShareTextMessage(string shareText)
        {
            yield return new WaitForEndOfFrame();

            // The intent's action and extra key are read from the static fields of the Java Intent
            // class, not written as literal strings.
            var intentClass = new AndroidJavaClass("android.content.Intent");
            var intentObject = new AndroidJavaObject("android.content.Intent");

            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

            // The intent is started from the current Unity player activity, so the system share
            // chooser appears over the game.
            var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }
    }
}
