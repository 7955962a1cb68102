/*
 * Owns the small-, middle- and long-term quest managers and the single ActiveQuests list they all
 * fill. Loading runs through the Set methods, which restore each category's saved state, and
 * SetActiveQuests resolves saved active quests against the live instances. UpdateActiveQuests and
 * UpdateActiveQuestsByTime refill the active list, long-term first and then middle-term, and only
 * the timed variant adds small-term quests. TakeQuestReward grants rewards, closes the quest and
 * saves the player, and InitLevel lets an active quest adjust a level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Arkanoid;
using Welvalin.Quests.Enums;
using Welvalin.Quests.LongTimeQuests;
using Welvalin.Quests.MiddleTimeQuests;
using Welvalin.Quests.SmallTimeQuests;
using Welvalin.Shared.Library;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.Quests.QuestManagers
{
    public class QuestManager
    {
        private Quest _selectedQuest;

        private readonly SmallTimeQuestsManager _smallTimeQuestsManager;
        private readonly MiddleTimeQuestsManager _middleTimeQuestsManager;
        private readonly LongTimeQuestsManager _longTimeQuestsManager;

        public QAction OnChanged = new QAction();

        public QAction<Quest> OnSelectedQuestChanged = new QAction<Quest>();

        public QuestManager(List<SmallTimeQuest> smallTimeQuests, List<MiddleTimeQuest> middleTimeQuests,
            List<LongTimeQuest> longTimeQuests)
        {
            // Created before the sub-managers and passed to each of them on every update, so all
            // of them add to and remove from this same list.
            ActiveQuests = new List<Quest>();
            _smallTimeQuestsManager = new SmallTimeQuestsManager(smallTimeQuests);
            _middleTimeQuestsManager = new MiddleTimeQuestsManager(middleTimeQuests);
            _longTimeQuestsManager = new LongTimeQuestsManager(longTimeQuests);
        }

        #region Parameters

        /// <summary>
        /// Выбранный квест.
        /// </summary>
        public Quest SelectedQuest
        {
            get { return _selectedQuest; }
            set
            {
                _selectedQuest = value;
                // Assigning null clears the selection without raising OnSelectedQuestChanged.
                if (_selectedQuest != null)
                {
                    OnSelectedQuestChanged.Invoke(SelectedQuest);
                }
            }
        }

        /// <summary>
        /// Список активных квестов.
        /// </summary>
        public List<Quest> ActiveQuests { get; private set; }

        /// <summary>
        /// Список маленьких квестов.
        /// </summary>
        public List<SmallTimeQuest> SmallTimeQuests
        {
            get
            {
                return _smallTimeQuestsManager.SmallTimeQuests;
            }
        }

        /// <summary>
        /// Список средних квестов.
        /// </summary>
        public List<MiddleTimeQuest> MiddleTimeQuests
        {
            get
            {
                return _middleTimeQuestsManager.MiddleTimeQuests;
            }
        }

        /// <summary>
        /// Список долгосрочных квестов.
        /// </summary>
        public List<LongTimeQuest> LongTimeQuests
        {
            get
            {
                return _longTimeQuestsManager.LongTimeQuests;
            }
        }

        #endregion

        #region Base methods

        /// <summary>
        /// Загрузка актуального списка активных квестов.
        /// </summary>
        public void UpdateActiveQuests(int maxQuestCount)
        {
            // Small-term quests are not added here; only the long and middle managers run, and the
            // middle one can still evict small-term quests already in the list.
            var levelIds = MapManager.GetOpenedHouseIds();
            _longTimeQuestsManager.UpdateActiveQuests(levelIds, ActiveQuests, maxQuestCount);            
            _middleTimeQuestsManager.UpdateActiveQuests(levelIds, ActiveQuests, maxQuestCount);
            OnChanged.Invoke();
        }

        /// <summary>
        /// Update small quests
        /// </summary>
        public void UpdateActiveQuestsByTime(int maxQuestCount, int smallQuestsAddCount = 0)
        {
            var levelIds = MapManager.GetOpenedHouseIds();
            // Removes from the opened house ids every level that an active quest reports as
            // locked, so the later managers see only the remaining levels. For example, opened ids
            // 1, 2 and 3 with one active quest locking 2 leave 1 and 3.
            foreach (var quest in ActiveQuests)
            {
                int[] lockedLevels;
                if (quest.ContainsLevels(levelIds, out lockedLevels))
                {
                    levelIds.RemoveAll(i => lockedLevels.Contains(i));
                }
            }
            _longTimeQuestsManager.UpdateActiveQuests(levelIds, ActiveQuests, maxQuestCount);
            _middleTimeQuestsManager.UpdateActiveQuests(levelIds, ActiveQuests, maxQuestCount);
            // Small-term quests are refreshed first and then added to the active list, only after
            // long and middle quests have taken their places.
            _smallTimeQuestsManager.UpdateQuests();
            _smallTimeQuestsManager.UpdateActiveQuests(levelIds, ActiveQuests, maxQuestCount, smallQuestsAddCount);
            OnChanged.Invoke();
        }

        #endregion

        #region Save/Load methods

        /// <summary>
        /// Загрузка состояния квестов из конфига.
        /// </summary>
        public void SetSmallTimeQuests(IEnumerable<SmallTimeQuest> list)
        {
            _smallTimeQuestsManager.SetSmallTimeQuests(list);
        }

        /// <summary>
        /// Загрузка состояния квестов из конфига.
        /// </summary>
        public void SetMiddleTimeQuests(IEnumerable<MiddleTimeQuest> list)
        {
            _middleTimeQuestsManager.SetMiddleTimeQuests(list);
        }

        /// <summary>
        /// Загрузка состояния квестов из конфига.
        /// </summary>
        public void SetLongTimeQuests(IEnumerable<LongTimeQuest> list)
        {
            _longTimeQuestsManager.SetLongTimeQuests(list);
        }

        /// <summary>
        /// Загрузка списка активных квестов.
        /// </summary>
        public void SetActiveQuests(IEnumerable<Quest> activeQuests)
        {
            foreach (var activeQuest in activeQuests)
            {
                // Each saved active quest is resolved to its live instance with IsEqual, searching
                // the long, then middle, then small lists. Unmatched or already active entries are
                // skipped, and each added quest has its listener bound.
                Quest quest = LongTimeQuests.FirstOrDefault(q => q.IsEqual(activeQuest));
                if (quest == null) quest = MiddleTimeQuests.FirstOrDefault(q => q.IsEqual(activeQuest));
                if (quest == null) quest = SmallTimeQuests.FirstOrDefault(q => q.IsEqual(activeQuest));

                if(quest == null || ActiveQuests.Any(q => q.IsEqual(quest))) continue;

                ActiveQuests.Add(quest);
                quest.BindListener();
            }
            OnChanged.Invoke();
        }

        /// <summary>
        /// Получение награды из списка активных квестов.
        /// </summary>
        public void TakeQuestReward(Quest quest)
        {
            // The quest leaves the active list before its rewards are granted.
            ActiveQuests.Remove(quest);

            for (int i = 0; i < quest.Rewards.Count; i++)
            {
                quest.Rewards[i].TakeReward();
            }
            ActiveQuests.Remove(quest);
            // Completion goes to the live instance found by IsEqual in the matching category list
            // and sets it to Closed; a type outside the three categories throws.
            switch (quest.Type)
            {
                case QuestType.SmallTime:
                    var smallQuest = SmallTimeQuests.FirstOrDefault(o => o.IsEqual(quest));
                    if (smallQuest != null) smallQuest.Complete();
                    break;
                case QuestType.MiddleTime:
                    var midleQuest = MiddleTimeQuests.FirstOrDefault(o => o.IsEqual(quest));
                    if (midleQuest != null) midleQuest.Complete();
                    break;
                case QuestType.LongTimeQuest:
                    var longQuest = LongTimeQuests.FirstOrDefault(o => o.IsEqual(quest));
                    if (longQuest != null) longQuest.Complete();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            OnChanged.Invoke();
            // Saving comes last, after rewards are granted and the quest is closed, so the stored
            // progress includes both.
            SaveManager.PlayerSaveController.Save();
        }

        #endregion

        #region Level Setup

        /// <summary>
        /// Корректировка параметров уровня в соответствии с квестами.
        /// </summary>
        public void InitLevel(Arkanoid.Level level)
        {
            // With no active quests, the level is left unchanged.
            if (ActiveQuests == null || ActiveQuests.Count <= 0) return;

            foreach (var activeQuest in ActiveQuests)
            {
                // The first active quest that accepts the level ends the loop, so at most one
                // quest configures it and list order decides which one.
                if(activeQuest.InitLevel(level)) break;
            }
        }

        #endregion

        #region Testing

        public void ResetAllActiveQuest()
        {
            // Clears the shared active list and calls the small-term manager's reset; long and
            // middle quest objects are not reset here.
            if (ActiveQuests != null) ActiveQuests.Clear();
            _smallTimeQuestsManager.ResetAllActiveQuest();
            OnChanged.Invoke();
        }

        #endregion
    }

}
