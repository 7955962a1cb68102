/*
 * Keeps the released middle-term quests, restores their saved state and listeners, and moves
 * triggered pending ones into the shared active list. The flow matches the long-term manager, with
 * three differences. Only Pending quests are activated, and each one is started and then has
 * Activate called. An upgrade-building quest first evicts small-time quests that target its
 * levels. Saved quests with no live match are logged as warnings.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.Quests.Enums;
using Welvalin.Quests.MiddleTimeQuests;
using Welvalin.Quests.SmallTimeQuests;
using UnityEngine;

namespace Welvalin.Quests.QuestManagers
{
    public class MiddleTimeQuestsManager : IQuetsManager
    {
        private readonly List<MiddleTimeQuest> _currentQuests;

        public MiddleTimeQuestsManager(List<MiddleTimeQuest> quests)
        {
            _currentQuests = quests.Where(q => q.IsReleased).ToList();
        }

        #region Parameters

        public List<MiddleTimeQuest> MiddleTimeQuests
        {
            get { return _currentQuests; }
        }

        #endregion

        #region Base methods

        public void UpdateQuests() { }

        public void UpdateActiveQuests(ICollection<int> levelIds, ICollection<Quest> activeQuests, int maxQuestCount)
        {
            foreach (var quest in _currentQuests)
            {
                if (activeQuests.Any(q => q.IsEqual(quest))) continue;
                if (quest.Trigger.IsTriggered)
                {
                    // Unlike the long-term manager, this never re-adds a triggered quest that is
                    // not Pending, even one that was started before.
                    if (quest.QuestState != QuestState.Pending) continue;
                    if (quest.Category == MiddleTimeQuestCategory.UpgradeBuilding)
                    {
                        var upgradeQuest = (UpgradeBuildingQuest) quest;
                        // ToArray takes a snapshot, so removing from activeQuests inside the loop
                        // does not change the sequence being iterated.
                        var smallTimeQuests = activeQuests.Where(q => q.Type == QuestType.SmallTime)
                            .Select(q => (SmallTimeQuest)q)
                            .ToArray();
                        var levelsIds = upgradeQuest.LevelsList.Select(l => l.LevelId);
                        foreach (var smallTimeQuest in smallTimeQuests)
                        {
                            // A small-time quest is evicted when its current level is one of the
                            // upgrade quest's levels and it is not yet Finished; finished ones
                            // stay in the list.
                            if(levelsIds.Contains(smallTimeQuest.GetCurrentLevelId()) 
                               && smallTimeQuest.QuestState != QuestState.Finished)
                                activeQuests.Remove(smallTimeQuest);
                        }
                    }
                    // The property setter enqueues QuestStartedMessage before Activate runs.
                    quest.QuestState = QuestState.Started;
                    quest.Activate();
                    activeQuests.Add(quest);
                }
            }
        }

        /// <summary>
        /// Загрузка состояния квестов из конфига.
        /// </summary>
        public void SetMiddleTimeQuests(IEnumerable<MiddleTimeQuest> questsFromSave)
        {
            foreach (var quest in questsFromSave)
            {
                if(!quest.IsReleased) continue;
                var q = _currentQuests.FirstOrDefault(x => x.IsEqual(quest));
                if (q == null)
                {
                    // An unmatched saved quest is only logged, and its saved state is discarded.
                    Debug.LogWarningFormat("Unknow quest from save. Quest id: {0}, Quest name {1}", 
                        quest.SortId, quest.Name);
                }
                else
                {
                    q.UpdateQuest(quest);
                }
            }

            foreach (var quest in _currentQuests)
            {
                quest.BindListener();
                quest.Trigger.BindListener();
            }

            _currentQuests.Sort((first, second) => first.SortId.CompareTo(second.SortId));
        }

        #endregion
    }
}
