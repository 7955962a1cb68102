/*
 * A long-time quest that finishes once the player has watched a set number of rewarded videos.
 * VideoCount is the target and belongs to the definition JSON; the private watched counter is
 * progress data, saved and restored separately. BindListener subscribes to rewarded-video-watched
 * messages unless the quest is Pending, Finished or Closed. Each message increments the counter
 * and raises OnProgressChanged; once the target is reached, the quest is finished and
 * unsubscribed. GoToTarget shows a quest-placement video unless the episode video limit is
 * exceeded.
 */
using System;
using AdvCallbacks = Welvalin.App.Advertising.AdvCallbacks;
using EpisodeAdvPlacement = Welvalin.App.Advertising.EpisodeAdvPlacement;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Map.Scripts.Controllers;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;

namespace Welvalin.Quests.LongTimeQuests
{
    /// <summary>
    /// Квест для просмотра rewarded-видео
    /// </summary>
    public class WatchRewardedVideoQuest : LongTimeQuest
    {
        /// <summary>
        /// Target count; GetDescriptionText substitutes it into the first format placeholder.
        /// </summary>
        public int VideoCount;

        private const string WatchedCountKey = "WatchedCount";
        private const string VideoCountKey = "VideoCount";
        /// <summary>
        /// Videos watched so far, restored by ParseJsonProgress and compared against VideoCount
        /// after each message.
        /// </summary>
        private int _watchedCount;

        public WatchRewardedVideoQuest()
        {
            Category = LongTimeQuestCategory.WatchRewardedVideo;
        }

        public override JSONObject ToJson()
        {
            var data = base.ToJson();
            data.AddField(VideoCountKey, VideoCount);
            return data;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);
            VideoCount = (int)jsonObject[VideoCountKey].i;
        }

        public override JSONObject ProgressToJson()
        {
            var data = base.ProgressToJson();
            data.AddField(WatchedCountKey, _watchedCount);
            return data;
        }

        public override void ParseJsonProgress(JSONObject jsonObject)
        {
            base.ParseJsonProgress(jsonObject);
            _watchedCount = (int)jsonObject[WatchedCountKey].i;
        }

        public override bool GetQuestProgressState(out float value, out float maxValue)
        {
            // Example: 2 of 3 videos watched gives value 2 and maxValue 3. True is returned only
            // when the state is Finished.
            value = _watchedCount;
            maxValue = VideoCount;
            return QuestState == Enums.QuestState.Finished;
        }

        public override void GoToTarget()
        {
            // Returns without showing anything when the video limit for the quest placement on the
            // episode is exceeded.
            if (AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.Quest))
                return;

            // No callbacks are set on this object; counting happens in the RewardedAdvWatched
            // handler instead.
            AdvCallbacks callbacks = new AdvCallbacks();
            AdvertisingManager.ShowVideoOnEpisode(callbacks, EpisodeAdvPlacement.Quest);
        }

        public override void GoToTarget(EpisodeSceneController episode)
        {
        }

        public override string GetQuestSpriteName()
        {
            return Category.ToString();
        }

        public override void BindListener()
        {
            if (QuestState == Enums.QuestState.Pending || QuestState == Enums.QuestState.Finished ||
                QuestState == Enums.QuestState.Closed)
                return;
            MessagingSystem.Instance.AddListener(MessageType.RewardedAdvWatched, HandleRewardedAdvWatchedMessage);
        }
        
        public override string GetDescriptionText()
        {
            var baseText = base.GetDescriptionText();
            // A null or empty base text returns an empty string instead of being formatted.
            if (string.IsNullOrEmpty(baseText))
                return String.Empty;
            
            // Example: a base text containing {0} with VideoCount 3 yields that text with 3 in
            // place of {0}.
            return string.Format(base.GetDescriptionText(), VideoCount);
        }

        private bool HandleRewardedAdvWatchedMessage(IMessage message)
        {
            // Counts every message it receives without checking QuestState; BindListener
            // subscribes only in active states.
            _watchedCount++;
            OnProgressChanged.Invoke();

            // With VideoCount 3, the first two messages return here and the third finishes the
            // quest. A VideoCount of 0 or less finishes on the first message.
            if (_watchedCount < VideoCount)
            {
                return false;
            }

            QuestState = Enums.QuestState.Finished;
            // Unsubscribing stops any further counting once the quest is finished.
            MessagingSystem.Instance.RemoveListener(MessageType.RewardedAdvWatched, HandleRewardedAdvWatchedMessage);

            return false;
        }
    }
}
