/*
 * Keeps the released long-term quests, restores their saved state and listeners, and adds
 * triggered ones to the shared active list. The constructor drops unreleased quests.
 * SetLongTimeQuests then copies state from saved quests matched by IsEqual, binds quest and
 * trigger listeners for every kept quest, and sorts them by SortId. QuestManager then calls
 * UpdateActiveQuests with its active list.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.Quests.Enums;
using Welvalin.Quests.LongTimeQuests;
using Welvalin.Quests.SmallTimeQuests;

namespace Welvalin.Quests.QuestManagers
{
    public class LongTimeQuestsManager : IQuetsManager
    {
        private readonly List<LongTimeQuest> _currentQuests;

        public LongTimeQuestsManager(IEnumerable<LongTimeQuest> quests)
        {
            _currentQuests = quests.Where(q => q.IsReleased).ToList();
        }

        #region Parameters

        /// <summary>
        /// Список долгосрочных квестов.
        /// </summary>
        public List<LongTimeQuest> LongTimeQuests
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
                // Quests already in the active list are skipped, so repeated calls do not add
                // duplicates.
                if(activeQuests.Any(q => q.IsEqual(quest))) continue;
                if (quest.Trigger.IsTriggered)
                {
                    // Closed quests are never re-added. Triggered quests in any other non-Pending
                    // state, such as Finished, are added back as they are.
                    if (quest.QuestState == QuestState.Closed) continue;
                    if (quest.QuestState == QuestState.Pending)
                    {
                        // Assigning through the property enqueues the matching started or
                        // completed message. The listener is bound only when the quest actually
                        // starts.
                        quest.QuestState = quest.IsCanBeAutofinished() ? QuestState.Finished : QuestState.Started;
                        if (quest.QuestState == QuestState.Started)
                        {
                            quest.BindListener();
                        }
                    }
                    activeQuests.Add(quest);
                }
            }
        }

        /// <summary>
        /// Загрузка состояния квестов из конфига.
        /// </summary>
        public void SetLongTimeQuests(IEnumerable<LongTimeQuest> questsFromSave)
        {
            foreach (var quest in questsFromSave)
            {
                // Saved quests that are unreleased, or that have no live match, are dropped
                // without a warning.
                if(!quest.IsReleased) continue;
                var q = _currentQuests.FirstOrDefault(x => x.IsEqual(quest));
                if(q == null) continue;
                q.UpdateQuest(quest);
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
