/*
 * Runs a long quest that is finished by completing a set of levels and then building one
 * interaction object chosen by alias. Level-complete messages mark levels done. Once every level
 * is done, the quest enqueues a message that enables that object. The object's built message then
 * finishes the quest, drops both listeners and saves. GoToTarget points the camera at the next
 * unfinished level in turn, or at the object when none are left.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.EventSystem;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using EpisodeSceneController = Welvalin.Map.Scripts.Controllers.EpisodeSceneController;
using Welvalin.Quests.Behaviour;
using Welvalin.Quests.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using UnityEngine;

namespace Welvalin.Quests.LongTimeQuests
{
    public class CompleteLevelAndBuildBuildingQuest : LongTimeQuest
    {
        /// <summary>
        /// ToJson and ParseJson must use the same keys, or saved quests will not read back.
        /// </summary>
        private const string LevelListKey = "LevelsList";
        private const string ObjectTypeKey = "ObjectType";
        private const string ObjectAliasKey = "ObjectAlias";
        private const string ObjectTargetStatusKey = "ObjectTargetStatus";

        public InteractionObjectType ObjectType;
        public InteractionObjectAlias ObjectAlias;
        public InteractionObjectStatus ObjectTargetStatus;

        /// <summary>
        /// Round-robin position over the unfinished levels, used by GoToTarget; it is not saved, so
        /// each new instance starts at 0.
        /// </summary>
        private int _lastSelectIndex;

        public CompleteLevelAndBuildBuildingQuest()
        {
            Category = LongTimeQuestCategory.UplockEpisodeBlocker;
            LevelsList = new List<QuestLevel>();
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();

            // Enums are stored as ints, so reordering their members changes how saved data reads
            // back.
            json.AddField(ObjectTypeKey, (int) ObjectType);
            json.AddField(ObjectAliasKey, (int) ObjectAlias);
            json.AddField(ObjectTargetStatusKey, (int) ObjectTargetStatus);

            var arr = new JSONObject(JSONObject.Type.ARRAY);

            LevelsList.ForEach(l => { arr.Add(l.ToJson()); });

            json.AddField(LevelListKey, arr);

            return json;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);

            ObjectType = (InteractionObjectType) jsonObject[ObjectTypeKey].i;
            ObjectAlias = (InteractionObjectAlias) jsonObject[ObjectAliasKey].i;
            ObjectTargetStatus = (InteractionObjectStatus) jsonObject[ObjectTargetStatusKey].i;

            LevelsList = QuestLevel.ListFromJson(jsonObject[LevelListKey]);
        }

        /// <summary>
        /// Progress data carries only the level list with its completion flags; the object fields
        /// keep their parsed definition values.
        /// </summary>
        public override void ParseJsonProgress(JSONObject jsonObject)
        {
            base.ParseJsonProgress(jsonObject);
            LevelsList = QuestLevel.ListFromJson(jsonObject[LevelListKey]);
        }

        /// <summary>
        /// Two quests are equal only if the base matches, the three object fields match and the
        /// level ids agree in the same order. The cast relies on base.IsEqual having already
        /// rejected other quest classes.
        /// </summary>
        public override bool IsEqual(Quest quest)
        {
            if (!base.IsEqual(quest))
            {
                return false;
            }

            var targetQuest = (CompleteLevelAndBuildBuildingQuest) quest;
            if (ObjectType != targetQuest.ObjectType || ObjectAlias != targetQuest.ObjectAlias
                                                     || ObjectTargetStatus != targetQuest.ObjectTargetStatus
                                                     || LevelsList.Count != targetQuest.LevelsList.Count)
            {
                return false;
            }

            for (var i = 0; i < LevelsList.Count; i++)
            {
                if (LevelsList[i].LevelId != targetQuest.LevelsList[i].LevelId)
                {
                    return false;
                }
            }

            return true;
        }

        public override void UpdateQuest(Quest quest)
        {
            base.UpdateQuest(quest);
            UpdateQuest((CompleteLevelAndBuildBuildingQuest) quest);
        }

        /// <summary>
        /// Copies completion flags by position, only where the ids at the same index agree.
        /// quest.LevelsList needs at least as many entries as this list, or the indexing throws.
        /// </summary>
        private void UpdateQuest(CompleteLevelAndBuildBuildingQuest quest)
        {
            for (var i = 0; i < LevelsList.Count; i++)
            {
                if (LevelsList[i].LevelId == quest.LevelsList[i].LevelId)
                {
                    LevelsList[i].IsComplete = quest.LevelsList[i].IsComplete;
                }
            }
        }

        public override string GetQuestSpriteName() => Category.ToString();

        /// <summary>
        /// Returns false with values of -1, so this quest reports no numeric progress.
        /// </summary>
        public override bool GetQuestProgressState(out float value, out float maxValue)
        {
            value = -1;
            maxValue = -1;
            return false;
        }

        public override void GoToTarget()
        {
        }

        /// <summary>
        /// If the first level is not in this episode, loads that level's episode and stops. With no
        /// unfinished levels, it points the camera and arrow at the object. Otherwise it cycles
        /// through the unfinished levels, so three of them are visited at indexes 0, 1, 2, 0. The
        /// camera callback closes the quest panel on arrival.
        /// </summary>
        public override void GoToTarget(EpisodeSceneController episode)
        {
            if (!episode.LevelControllers.ContainsKey(LevelsList[0].LevelId))
            {
                SceneManager.LoadEpisode(MapManager.GetHouseById(LevelsList[0].LevelId).Settings.EpisodeId);
                return;
            }

            var levels = LevelsList.Where(l => !l.IsComplete).ToArray();
            if (levels.Length == 0)
            {
                var interactionObjectController = MapManager.FindInteractionObjectBaseControllerByAlias(ObjectAlias);

                if (interactionObjectController != null)
                {
                    var scrollableCamera = Object.FindObjectOfType<ScrollableCamera>();
                    scrollableCamera.MoveCameraToTarget(interactionObjectController.IconAnchor, () =>
                    {
                        var questPopUpPanel = Object.FindObjectOfType<QuestPopUpPanel>();
                        questPopUpPanel.PanelCloseHandler();
                    });

                    MonoSingleton<QuestArrow>.Instance.Init(interactionObjectController.IconAnchor.position);
                    MonoSingleton<QuestArrow>.Instance.Show();
                }

                QuestController.Instance.QuestManager.SelectedQuest = null;
                
                return;
            }


            // Wraps when the unfinished list has shrunk below the stored index; for example, index
            // 2 with one level left becomes 0.
            if (_lastSelectIndex >= levels.Length)
            {
                _lastSelectIndex = 0;
            }

            var level = levels[_lastSelectIndex];
            _lastSelectIndex++;
            var model = episode.LevelControllers[level.LevelId].HouseModel;
            // The camera and arrow move only when the level's house belongs to the current
            // episode.
            if (model.Settings.EpisodeId == episode.EpisodeId)
            {
                var scrollableCamera = Object.FindObjectOfType<ScrollableCamera>();
                scrollableCamera.MoveCameraToTarget(
                    episode.LevelControllers[level.LevelId].transform, () =>
                    {
                        var questPopUpPanel = Object.FindObjectOfType<QuestPopUpPanel>();
                        questPopUpPanel.PanelCloseHandler();
                    });

                var anchorPos = episode.LevelControllers[level.LevelId].View.GetIconAnchorPosition();
                MonoSingleton<QuestArrow>.Instance.Init(anchorPos);
                MonoSingleton<QuestArrow>.Instance.Show();
            }

            QuestController.Instance.QuestManager.SelectedQuest = null;
        }

        /// <summary>
        /// Returns the ids found both here and in levelIds, in this quest's level order. It gives
        /// null and false when none match.
        /// </summary>
        public override bool ContainsLevels(List<int> levelIds, out int[] lockedLevels)
        {
            var resultArr = LevelsList.Where(l => levelIds.Contains(l.LevelId))
                .Select(l => l.LevelId).ToArray();

            if (resultArr.Length > 0)
            {
                lockedLevels = resultArr;
                return true;
            }

            lockedLevels = null;
            return false;
        }

        /// <summary>
        /// Both listeners stay bound until the building message finishes the quest.
        /// </summary>
        public override void BindListener()
        {
            MonoSingleton<MessagingSystem>.Instance.AddListener(EventSystem.Messages.MessageType.LevelComplete,
                HandleLevelCompleteMessage);

            MonoSingleton<MessagingSystem>.Instance.AddListener(EventSystem.Messages.MessageType.InteractiveObjectBuilded,
                HandleInteractiveObjectBuildedMessage);
        }

        /// <summary>
        /// Finishes the quest only when it is not Finished or Closed, every level is complete and
        /// the built object's alias matches. Unlike the level handler, it does not skip the None
        /// state. Every path returns false.
        /// </summary>
        private bool HandleInteractiveObjectBuildedMessage(EventSystem.Messages.IMessage msg)
        {
            if (QuestState == QuestState.Finished || QuestState == QuestState.Closed)
            {
                return false;
            }

            var hasUnComplete = LevelsList.Any(l => !l.IsComplete);
            if (hasUnComplete)
            {
                return false;
            }

            var message = (EventSystem.Messages.InteractiveObjects.InteractiveObjectBuildedMessage) msg;
            if (message.ObjectAlias != ObjectAlias)
            {
                return false;
            }

            QuestState = QuestState.Finished;

            MonoSingleton<MessagingSystem>.Instance.RemoveListener(EventSystem.Messages.MessageType.LevelComplete,
                HandleLevelCompleteMessage);

            MonoSingleton<MessagingSystem>.Instance.RemoveListener(EventSystem.Messages.MessageType.InteractiveObjectBuilded,
                HandleInteractiveObjectBuildedMessage);

            SaveManager.PlayerSaveController.Save();
            return false;
        }

        private bool HandleLevelCompleteMessage(EventSystem.Messages.IMessage msg)
        {
            // Ignores messages before the quest has a state and after it has ended.
            if (QuestState == QuestState.None || QuestState == QuestState.Finished ||
                QuestState == QuestState.Closed)
            {
                return false;
            }

            var message = (EventSystem.Messages.LevelMessages.LevelCompleteMessage) msg;
            // Marks the matching level done. Other level ids still reach the check below, so once
            // all levels are done, each later level-complete message enqueues the enabled message
            // again.
            if (LevelsList.Any(l => l.LevelId == message.LevelId))
            {
                var questLevel = LevelsList.First(l => l.LevelId == message.LevelId);
                questLevel.IsComplete = true;
            }

            if (LevelsList.All(l => l.IsComplete))
            {
                MonoSingleton<MessagingSystem>.Instance
                    .EnqueueMessage(new EventSystem.Messages.InteractiveObjects.InteractiveObjectEnabledMessage(
                        ObjectAlias));
            }

            return false;
        }
    }
}
