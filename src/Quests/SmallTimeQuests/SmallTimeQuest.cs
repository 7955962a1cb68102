using System.Collections.Generic;
using System.Linq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Quests.Behaviour;
using Welvalin.Quests.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using UnityEngine;

namespace Welvalin.Quests.SmallTimeQuests
{
    public abstract class SmallTimeQuest : Quest
    {
        private const string CategoryKey = "Category";
        private const string WeightKey = "Weight";
        private const string CurrentLevelIdKey = "CurrentLevelId";

        public SmallTimeQuestCategory Category;

        private int _currentLevelId;

        public SmallTimeQuest()
        {
            Type = QuestType.SmallTime;
        }

        public int Weight { get; set; }

        public static SmallTimeQuest FromJson(JSONObject @object)
        {
            SmallTimeQuestCategory cate = (SmallTimeQuestCategory) (int) @object[CategoryKey].i;
            SmallTimeQuest result = null;
            switch (cate)
            {
                case SmallTimeQuestCategory.Antibonus:
                    result = new AntibonusQuest();
                    break;
                case SmallTimeQuestCategory.Daily:
                    result = new DailyQuest();
                    break;
            }

            if (result == null) return null;
            result.ParseJson(@object);
            return result;
        }

        public override JSONObject ToJson()
        {
            var data = base.ToJson();
            data.AddField(CategoryKey, (int) Category);
            return data;
        }

        public override JSONObject ProgressToJson()
        {
            var data = base.ProgressToJson();
            data.AddField(WeightKey, Weight);
            data.AddField(CurrentLevelIdKey, _currentLevelId);
            return data;
        }

        public override void ParseJsonProgress(JSONObject jsonObject)
        {
            base.ParseJsonProgress(jsonObject);
            Weight = (int) jsonObject[WeightKey].i;
            _currentLevelId = (int) jsonObject[CurrentLevelIdKey].i;
        }

        public override bool IsEqual(Quest quest)
        {
            return base.IsEqual(quest) && Category == ((SmallTimeQuest) quest).Category;
        }

        public int ActivateQuest(ICollection<int> levelIds)
        {
            var levels = LevelsList.Where(l => levelIds.Contains(l.LevelId)).ToArray();
            _currentLevelId = levels[Random.Range(0, levels.Length)].LevelId;
            return _currentLevelId;
        }

        public int GetCurrentLevelId()
        {
            return _currentLevelId;
        }

        public override bool ContainsLevels(List<int> levelIds, out int[] lockedLevels)
        {
            lockedLevels = new[] {_currentLevelId};
            return levelIds.Contains(_currentLevelId);
        }

        public override bool InitLevel(Arkanoid.Level level)
        {
            return QuestState != QuestState.Finished && QuestState != QuestState.Closed &&
                   level.HouseModel.Settings.Id == _currentLevelId;
        }

        public override string GetQuestSpriteName()
        {
            return Category.ToString();
        }

        public override string GetDescriptionText()
        {
            return string.Format(base.GetDescriptionText(), _currentLevelId);
        }

        public override bool GetQuestProgressState(out float value, out float maxValue)
        {
            value = -1;
            maxValue = -1;
            return QuestState == QuestState.Finished;
        }

        public override void GoToTarget()
        {
        }

        public override void GoToTarget(EpisodeSceneController episode)
        {
            if (!episode.LevelControllers.ContainsKey(_currentLevelId))
            {
                Game.SceneManager.LoadEpisode(Game.MapManager.GetHouseById(_currentLevelId).Settings.EpisodeId);
                return;
            }

            var levelController = episode.LevelControllers[_currentLevelId];
            Object.FindObjectOfType<ScrollableCamera>().MoveCameraToTarget(levelController.transform,
                () => Object.FindObjectOfType<QuestPopUpPanel>().PanelCloseHandler());
            MonoSingleton<QuestArrow>.Instance.Init(levelController.View.GetIconAnchorPosition());
            MonoSingleton<QuestArrow>.Instance.Show();

            QuestController.Instance.QuestManager.SelectedQuest = null;
        }

        public override void BindListener()
        {
            if (QuestState == QuestState.Finished || QuestState == QuestState.Closed)
                return;
            MessagingSystem.Instance.AddListener(MessageType.LevelComplete, HandleLevelCompleteMessage);
        }

        private bool HandleLevelCompleteMessage(IMessage msg)
        {
            if (QuestState == QuestState.Finished || QuestState == QuestState.Closed ||
                ((LevelCompleteMessage) msg).LevelId != _currentLevelId)
                return false;

            QuestState = QuestState.Finished;
            MessagingSystem.Instance.RemoveListener(MessageType.LevelComplete, HandleLevelCompleteMessage);
            return false;
        }
    }
}
