/*
 * Keeps the released small-time quests and decides which of them become active. The constructor
 * filters the balance list once. SetSmallTimeQuests loads saved quests, with their progress, into
 * the current list, and UpdateQuests appends balance quests that are reachable from the last
 * opened house. UpdateActiveQuests then walks the current list in ascending Weight order, with
 * SortId breaking ties, and activates quests onto free level ids. Each activation reweights the
 * list so the activated quest moves to the back and waiting quests move forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Map.Houses.Models;
using Welvalin.Quests.Behaviour;
using Welvalin.Quests.Enums;
using Welvalin.Quests.SmallTimeQuests;
using Welvalin.Services;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;

namespace Welvalin.Quests.QuestManagers
{
    public sealed class SmallTimeQuestsManager : IQuetsManager
    {
        /// <summary>
        /// Balance quests, reduced in the constructor to those with IsReleased set.
        /// </summary>
        private readonly List<SmallTimeQuest> _questsFromBalance;
        /// <summary>
        /// The SmallTimeQuests property returns this same list object, so callers see every later
        /// add, reweight and clear.
        /// </summary>
        private readonly List<SmallTimeQuest> _currentQuests;

        public SmallTimeQuestsManager(List<SmallTimeQuest> questsFromBalance)
        {
            _questsFromBalance = questsFromBalance.Where(q => q.IsReleased).ToList();
            _currentQuests = new List<SmallTimeQuest>();
        }

        public List<SmallTimeQuest> SmallTimeQuests
        {
            get { return _currentQuests; }
        }

        /// <summary>
        /// Appends to whatever is already loaded and does not check for duplicates; unreleased
        /// entries are dropped, then the list is re-sorted.
        /// </summary>
        public void SetSmallTimeQuests(IEnumerable<SmallTimeQuest> questsFromSettingsWithProgress)
        {
            foreach (SmallTimeQuest q in questsFromSettingsWithProgress)
            {
                if (q.IsReleased)
                {
                    _currentQuests.Add(q);
                }
            }
            SortCurrentQuests();
        }

        /// <summary>
        /// levelIds is consumed: each activation removes one id. maxQuestCount caps the active
        /// quests that are not Finished. An addCount of zero or less means no per-call limit.
        /// </summary>
        public void UpdateActiveQuests(ICollection<int> levelIds, ICollection<Quest> activeQuests, int maxQuestCount,
            int addCount)
        {
            // The next activated quest must land after every other quest, so the start value is
            // the highest weight, raised to at least the count. Example: weights 1, 2 and 5 with
            // three quests give 5, so the first activated quest gets 6. Weights 0 and 0 with two
            // quests give 2, so it gets 3.
            int maxWeight = _currentQuests.Any() ? _currentQuests.Max(q => q.Weight) : 0;
            if (maxWeight < _currentQuests.Count)
            {
                maxWeight = _currentQuests.Count;
            }
            SortCurrentQuests();
            int addedCounter = 0;
            foreach (SmallTimeQuest quest in
                _currentQuests.Where(q => activeQuests.All(aq => !aq.IsEqual(q))))
            {
                if (addCount > 0 && addedCounter >= addCount)
                {
                    break;
                }
                // This count is taken again on each pass, so quests added earlier in this loop
                // count toward the cap.
                if (activeQuests.Count(q => q.QuestState != QuestState.Finished) >= maxQuestCount)
                {
                    break;
                }
                // A quest is skipped when none of its levels is still in levelIds.
                if (!quest.LevelsList.Any(l => levelIds.Contains(l.LevelId)))
                {
                    continue;
                }
                // The returned id is removed from levelIds so no later quest in this loop can take
                // the same level.
                int id = quest.ActivateQuest(levelIds);
                levelIds.Remove(id);
                // Every other quest that is not active loses one weight, which moves waiting
                // quests toward the front for later calls. The list is not re-sorted inside this
                // loop.
                _currentQuests.ForEach(q =>
                {
                    if (ReferenceEquals(q, quest))
                    {
                        return;
                    }
                    if (activeQuests.All(aq => !aq.IsEqual(q)))
                    {
                        q.Weight--;
                    }
                });

                // The pre-increment gives successive activations in one call rising weights, such
                // as 6, then 7.
                quest.Weight = ++maxWeight;
                quest.QuestState = QuestState.Started;
                quest.BindListener();
                activeQuests.Add(quest);
                addedCounter++;
            }
        }

        /// <summary>
        /// Does nothing if no house is opened. Otherwise it takes the last opened house in
        /// MapManager.Houses order and appends released balance quests that are not yet present by
        /// IsEqual and that have a level id no higher than that house's Settings.Id. The appended
        /// quests are not sorted here, but UpdateActiveQuests sorts before it picks.
        /// </summary>
        public void UpdateQuests()
        {
            HouseModel lastOpenedHouse = MapManager.Houses.Values.LastOrDefault(h => h.IsOpened());
            if (lastOpenedHouse == null) return;
            SmallTimeQuest[] arrayToAdd = _questsFromBalance.Where(q => q.IsReleased).Where(
                q => _currentQuests.All(cq => !cq.IsEqual(q))).Where(q => q.LevelsList.Any(
                l => l.LevelId <= lastOpenedHouse.Settings.Id)).ToArray();
            if (arrayToAdd.Length > 0)
            {
                _currentQuests.AddRange(arrayToAdd);
            }
        }

        /// <summary>
        /// Empties only the current list; quests already handed to an active collection elsewhere
        /// are left untouched.
        /// </summary>
        public void ResetAllActiveQuest()
        {
            _currentQuests.Clear();
        }

        /// <summary>
        /// Ascending Weight, and SortId decides ties, so equal weights still come out in a fixed
        /// order.
        /// </summary>
        private void SortCurrentQuests()
        {
            _currentQuests.Sort((first, second) =>
            {
                int result = first.Weight.CompareTo(second.Weight);
                if (result == 0)
                {
                    result = first.SortId.CompareTo(second.SortId);
                }
                return result;
            });
        }
    }
}
