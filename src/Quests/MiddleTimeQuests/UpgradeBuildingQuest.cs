/*
 * A middle-time quest in which the player completes a list of levels and then builds a target
 * interaction object up to a required status. Activate queues a message with the level ids,
 * consumable and object alias, then binds listeners. BindListener finishes the quest at once if
 * the object already has the target status; otherwise it subscribes to level-complete and
 * object-built messages. Level messages mark matching levels done, and once all are done the
 * object is enabled and a consumed-for-quests message is queued. A later build message for the
 * alias finishes the quest. GoToTarget(episode) points the camera and arrow at the next incomplete
 * level, cycling through them, or at the target object.
 */
namespace Welvalin.Quests.MiddleTimeQuests
{
    using System.Collections.Generic;
    using System.Linq;
    using EventSystem;
    using EventSystem.Messages;
    using EventSystem.Messages.InteractiveObjects;
    using EventSystem.Messages.LevelMessages;
    using Map;
    using Map.InteractionObjects.Controllers;
    using Map.InteractionObjects.Enums;
    using Map.InteractionObjects.Models;
    using EpisodeSceneController = Map.Scripts.Controllers.EpisodeSceneController;
    using Welvalin.Quests.Behaviour;
    using static Welvalin.Shared.Scripts.Game;
    using UI;
    using UnityEngine;

    /// <summary>
    /// Квест по апгрейду зданий в игре
    /// </summary>
    public class UpgradeBuildingQuest : MiddleTimeQuest
    {
        public InteractionObjectType ObjectType;
        public InteractionObjectAlias ObjectAlias;
        /// <summary>
        /// Status the object at ObjectAlias must have for BindListener to finish the quest.
        /// </summary>
        public InteractionObjectStatus ObjectTargetStatus;
        public InteractionObjectConsumable InteractionObjectConsumable;
        /// <summary>
        /// Position in the current list of incomplete levels used by GoToTarget. It is reset to 0
        /// when it runs past the list, so repeated calls visit each pending level in turn. It is
        /// not serialized.
        /// </summary>
        private int _lastSelectIndex;

        private const string LevelListKey = "LevelsList";
        private const string ObjectTypeKey = "ObjectType";
        private const string ObjectAliasKey = "ObjectAlias";
        private const string ObjectTargetStatusKey = "ObjectTargetStatus";
        private const string InteractionObjectConsumableKey = "InteractionObjectConsumable";

        public UpgradeBuildingQuest()
        {
            Category = MiddleTimeQuestCategory.UpgradeBuilding;
            // Starts empty until ParseJson replaces it with the parsed levels.
            LevelsList = new List<QuestLevel>();
        }

        public override void UpdateQuest(Quest quest)
        {
            base.UpdateQuest(quest);
            // The overload taking the concrete type copies per-level completion after the base
            // update.
            UpdateQuest((UpgradeBuildingQuest) quest);
        }

        private void UpdateQuest(UpgradeBuildingQuest quest)
        {
            // Walks both lists up to the shorter length and copies IsComplete only where the level
            // ids at the same index match. For example, [5,6] against [5,7] copies only the first
            // entry; mismatched and extra entries keep their own state.
            for (int i = 0; i < LevelsList.Count && i < quest.LevelsList.Count; i++)
            {
                if (LevelsList[i].LevelId == quest.LevelsList[i].LevelId)
                    LevelsList[i].IsComplete = quest.LevelsList[i].IsComplete;
            }
        }

        public override JSONObject ToJson()
        {
            var data = base.ToJson();
            data.AddField(ObjectTypeKey, (int) ObjectType);
            data.AddField(ObjectAliasKey, (int) ObjectAlias);
            data.AddField(ObjectTargetStatusKey, (int) ObjectTargetStatus);
            data.AddField(InteractionObjectConsumableKey, (int) InteractionObjectConsumable);

            // Levels are written as an array of their own JSON objects, in list order.
            JSONObject arr = new JSONObject(JSONObject.Type.ARRAY);
            LevelsList.ForEach(l => { arr.Add(l.ToJson()); });
            data.AddField(LevelListKey, arr);
            return data;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);
            ObjectType = (InteractionObjectType) (int) jsonObject[ObjectTypeKey].i;
            ObjectAlias = (InteractionObjectAlias) (int) jsonObject[ObjectAliasKey].i;
            ObjectTargetStatus = (InteractionObjectStatus) (int) jsonObject[ObjectTargetStatusKey].i;
            InteractionObjectConsumable = (InteractionObjectConsumable) (int) jsonObject[InteractionObjectConsumableKey].i;
            LevelsList = QuestLevel.ListFromJson(jsonObject[LevelListKey]);
        }

        public override bool IsEqual(Quest quest)
        {
            if (base.IsEqual(quest) == false)
            {
                return false;
            }

            UpgradeBuildingQuest upgradeQuest = (UpgradeBuildingQuest) quest;
            // Equality ignores the consumable and the level list; after the base check, only type,
            // alias and target status are compared.
            return ObjectType == upgradeQuest.ObjectType && ObjectAlias == upgradeQuest.ObjectAlias &&
                   ObjectTargetStatus == upgradeQuest.ObjectTargetStatus;
        }

        public override bool ContainsLevels(List<int> levelIds, out int[] lockedLevels)
        {
            // Returns this quest's level ids that appear in levelIds, in the quest's list order.
            // For example, quest levels [3,4,5] with levelIds [4,9] give [4] and true.
            lockedLevels = LevelsList.Where(l => levelIds.Contains(l.LevelId)).Select(l => l.LevelId).ToArray();
            return lockedLevels.Length > 0;
        }

        /// <summary>
        /// This quest does no navigation without an episode.
        /// </summary>
        public override void GoToTarget()
        {
        }

        public override void GoToTarget(EpisodeSceneController episode)
        {
            // The first level decides the episode. If it is not on the open episode, that level's
            // episode is loaded and the method stops without clearing the selection. This requires
            // a non-empty LevelsList.
            if (!episode.LevelControllers.ContainsKey(LevelsList[0].LevelId))
            {
                //Открыт не на того квеста на нужном эпизоде
                SceneManager.LoadEpisode(MapManager.GetHouseById(LevelsList[0].LevelId).Settings.EpisodeId);
                return;
            }

            // Incomplete levels are recomputed on each call, so the rotating index refers to a
            // list that shrinks as levels finish.
            var levels = LevelsList.Where(l => !l.IsComplete).ToArray();
            if (levels.Length == 0)
            {
                // With every level done, navigation targets the object itself. If no controller is
                // found, only the selection is cleared.
                InteractionObjectBaseController controller = MapManager.FindInteractionObjectBaseControllerByAlias(ObjectAlias);
                
                if (controller != null)
                {
                    ScrollableCamera camera = Object.FindObjectOfType<ScrollableCamera>();
                    // The camera callback closes the quest pop-up, and the arrow is placed at the
                    // object's icon anchor.
                    camera.MoveCameraToTarget(controller.IconAnchor,
                        () =>
                        {
                            QuestPopUpPanel popUpPanel = Object.FindObjectOfType<QuestPopUpPanel>();
                            popUpPanel.PanelCloseHandler();
                        });
                    QuestArrow.Instance.Init(controller.IconAnchor.position);
                    QuestArrow.Instance.Show();
                }
                QuestController.Instance.QuestManager.SelectedQuest = null;
                return;
            }

            // Example: an index of 2 with two incomplete levels wraps back to 0.
            if (_lastSelectIndex >= levels.Length)
            {
                _lastSelectIndex = 0;
            }

            QuestLevel level = levels[_lastSelectIndex];
            _lastSelectIndex++;
            // The chosen level must be present in this episode's LevelControllers.
            var levelModel = episode.LevelControllers[level.LevelId].HouseModel;
            // The camera and arrow move only when the level's house belongs to this episode;
            // otherwise only the selection is cleared below.
            if (levelModel.Settings.EpisodeId == episode.EpisodeId)
            {
                //Открыт на квестовом эпизоде, смещаем на нужный уровень
                ScrollableCamera camera = Object.FindObjectOfType<ScrollableCamera>();
                camera.MoveCameraToTarget(episode.LevelControllers[level.LevelId].transform,
                    () =>
                    {
                        QuestPopUpPanel popUpPanel = Object.FindObjectOfType<QuestPopUpPanel>();
                        popUpPanel.PanelCloseHandler();
                    });
                Vector3 position = episode.LevelControllers[level.LevelId].View.GetIconAnchorPosition();
                QuestArrow.Instance.Init(position);
                QuestArrow.Instance.Show();
            }

            QuestController.Instance.QuestManager.SelectedQuest = null;
        }

        public override void BindListener()
        {
            // Unless the quest is already finished, an object already at the target status
            // finishes it before any subscription is made.
            if (QuestState != Enums.QuestState.Finished)
            {
                // The alias must resolve to an object, because its Status is read directly.
                InteractionBaseObject targetObject = MapManager.GetInteractionObjectByAlias(ObjectAlias);
                if (targetObject.Status == ObjectTargetStatus)
                {
                    QuestState = Enums.QuestState.Finished;
                }
            }

            if (QuestState == Enums.QuestState.Finished || QuestState == Enums.QuestState.Closed)
                return;
            MessagingSystem.Instance.AddListener(MessageType.LevelComplete, HandleLevelCompleteMessage);
            MessagingSystem.Instance.AddListener(MessageType.InteractiveObjectBuilded,
                HandleInteractiveObjectBuildedMessage);
        }

        public override void Activate()
        {
            // The announcement is queued before the listeners are bound; it carries every level id
            // together with the consumable and the object alias.
            MessagingSystem.Instance.EnqueueMessage(
                new InteractiveObjectEnabledWithConsumableMessage(
                    LevelsList.Select(l => l.LevelId).ToArray(),
                    InteractionObjectConsumable, ObjectAlias));

            // BindListener may finish the quest immediately if the object is already at its target
            // status.
            BindListener();
        }

        public override string GetQuestSpriteName()
        {
            // The sprite name comes from the consumable, not from the category.
            return InteractionObjectConsumable.ToString();
        }


        public override string GetDescriptionText()
        {
            // Example: level ids 12 and 13 fill the first placeholder with "12, 13".
            return string.Format(base.GetDescriptionText(),
                string.Join(", ", LevelsList.Select(l => l.LevelId.ToString()).ToArray()));
        }

        public override bool GetQuestProgressState(out float value, out float maxValue)
        {
            // Example: three levels with two complete give 2 of 3.
            value = LevelsList.Count(l => l.IsComplete);
            maxValue = LevelsList.Count;
            return QuestState == Enums.QuestState.Finished;
        }

        private bool HandleLevelCompleteMessage(IMessage msg)
        {
            // Only active states record level completions.
            if (QuestState == Enums.QuestState.Pending || QuestState == Enums.QuestState.Finished ||
                QuestState == Enums.QuestState.Closed)
                return false;
            LevelCompleteMessage message = (LevelCompleteMessage) msg;
            // A message for a level not in the list changes nothing, but the all-complete check
            // below still runs.
            if (LevelsList.Any(l => l.LevelId == message.LevelId))
            {
                QuestLevel complete = LevelsList.First(l => l.LevelId == message.LevelId);
                complete.IsComplete = true;
            }

            // This check runs after every accepted level message, not only the one that completes
            // the last level, and it is also true for an empty list.
            if (LevelsList.All(l => l.IsComplete))
            {
                MessagingSystem.Instance.EnqueueMessage(
                    new InteractiveObjectEnabledMessage(ObjectAlias));

                // SortId and the MiddleTime type identify this quest in the consumed message.
                MessagingSystem.Instance.EnqueueMessage(new AllInteractionObjectsConsumedForQuestsMessage(
                    SortId, Enums.QuestType.MiddleTime, InteractionObjectConsumable
                ));
            }

            return false;
        }

        private bool HandleInteractiveObjectBuildedMessage(IMessage msg)
        {
            // Build messages are ignored until every level is complete; this check does not look
            // at QuestState.
            if (LevelsList.Any(l => l.IsComplete == false))
                return false;
            InteractiveObjectBuildedMessage message = (InteractiveObjectBuildedMessage) msg;
            // Only a build of the target alias finishes the quest and removes both listeners.
            if (message.ObjectAlias == ObjectAlias)
            {
                QuestState = Enums.QuestState.Finished;

                MessagingSystem.Instance.RemoveListener(MessageType.LevelComplete, HandleLevelCompleteMessage);
                MessagingSystem.Instance.RemoveListener(MessageType.InteractiveObjectBuilded,
                    HandleInteractiveObjectBuildedMessage);
            }

            // The player save runs for every build message that passes the level check, whether or
            // not the alias matched.
            SaveManager.PlayerSaveController.Save();
            return false;
        }
    }
}
