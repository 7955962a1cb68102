/*
 * Holds the player's in-memory state and the rules for changing it: resources, ball counts with
 * one-shot prize buffs, spells, energy, repair consumables, a queue of pending rewards, seen info
 * cards and score. Initialize fills every store from the player save and passes the same save data
 * to the dialog, tutorial and quest controllers. It then runs FixQuests, which realigns house
 * consumables and consumable stock with each building-upgrade quest's state. Spending goes through
 * the EnoughResource checks before anything is deducted. Resource, ball and energy changes raise
 * QAction events, and consumable and ball changes also enqueue MessagingSystem messages.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.ArkanoidLevel.InfoCard;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Save.JsonStructures.Level;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.Balls.Enums;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Map.CookingSlots.Save;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.App.LeaderBoard;
using Welvalin.Quests.Behaviour;
using Welvalin.Quests;
using Welvalin.Quests.MiddleTimeQuests;
using Welvalin.Tutorial;

namespace Welvalin.Shared.Scripts.Managers
{
    public class PlayerManager : AbstractGameManager
    {
        /// <summary>
        /// Carries the resource type and the signed change (new value minus old value), not the new
        /// total; ChangeResourceCount raises it.
        /// </summary>
        public QAction<ResourceType, int> OnResourceCountChanged = new QAction<ResourceType, int>();
        /// <summary>
        /// The int is the category's new count as GetBallCount reports it, so an active prize buff
        /// adds one to it.
        /// </summary>
        public QAction<BallCategory, BonusIncreaseType, int> OnBonusCountIncreased = new QAction<BallCategory, BonusIncreaseType, int>();
        public QAction<BallCategory, int> OnBallCountDecreased = new QAction<BallCategory, int>();
        public QAction<int> OnEnergyCountIncreased = new QAction<int>();
        public QAction<EnergyIncreaseType> OnEnergySpeedUp = new QAction<EnergyIncreaseType>();
        public QAction<int> OnEnergyCountDecreased = new QAction<int>();
        
        
        /// <summary>
        /// Names of info cards already shown. AddShowedInfoCard keeps the names unique, and
        /// Initialize fills the list from the save.
        /// </summary>
        private readonly List<string> _showedInfoCards = new List<string>();

        private readonly Dictionary<BallCategory, int> _ballCounts = new Dictionary<BallCategory, int>
        {
            {BallCategory.Simple, 0},
            {BallCategory.Fire, 0}
        };

        /// <summary>
        /// One free-prize flag per ball category. A set flag adds one ball to GetBallCount and is
        /// used up before any real ball on the next decrease. OnLevelExit clears all flags.
        /// </summary>
        private readonly Dictionary<BallCategory, bool> _prizeBuffs = new Dictionary<BallCategory, bool>
        {
            {BallCategory.Simple, false},
            {BallCategory.Fire, false}
        };

        private readonly Dictionary<ResourceType, int> _resources = new Dictionary<ResourceType, int>
        {
            {ResourceType.Elixir, 0},
            {ResourceType.Wood, 0},
            {ResourceType.Crystal, 0},
            {ResourceType.Coin, 0},
        };

        /// <summary>
        /// Each spell starts at 3, and Initialize overwrites these counts with any counts found in
        /// the save.
        /// </summary>
        private readonly Dictionary<SpellCategory, int> _spells = new Dictionary<SpellCategory, int>
        {
            {SpellCategory.Bombing, 3},
            {SpellCategory.Wall, 3},
            {SpellCategory.SlowTime, 3},
            {SpellCategory.Earthshake, 3}
        };

        /// <summary>
        /// Starts empty. Absent keys read as 0 through GetRepairConsumableCount, but indexing a
        /// missing key directly throws.
        /// </summary>
        private readonly Dictionary<InteractionObjectConsumable, int> _repairConsumables = new Dictionary<InteractionObjectConsumable, int>();
        
        /// <summary>
        /// Rewards wait here in arrival order, from the save or from SetNextReward, until a caller
        /// dequeues them.
        /// </summary>
        private readonly Queue<RewardToTake> _rewardsToTake = new Queue<RewardToTake>();
        
        /// <summary>
        /// Assigned only in Initialize from the save data. The energy methods read and write its
        /// Count, so they depend on Initialize having run.
        /// </summary>
        public EnergySave EnergySave {get; private set;}
        
        public string[] ShowedInfoCards => _showedInfoCards.ToArray();

        /// <summary>
        /// Exposes the live dictionary. Writes made through it skip the clamping and
        /// OnResourceCountChanged that the resource properties apply.
        /// </summary>
        public Dictionary<ResourceType, int> Resources => _resources;

        public Dictionary<BallCategory, int> Balls => _ballCounts;

        public Dictionary<SpellCategory, int> Spells => _spells;

        public RewardToTake[] RewadsItems => _rewardsToTake.ToArray();

        public Dictionary<InteractionObjectConsumable, int> RepairConsumables => _repairConsumables;

        public bool IsRatedApp { get; private set; }
        public bool IsPaying { get; private set; }
        public int TotalScore { get; private set; }

        public void SetAppRated()
        {
            IsRatedApp = true;
        }

        public void MarkUserAsPaying()
        {
            IsPaying = true;
        }

        /// <summary>
        /// Adds to the running total and posts the whole cumulative total, not the increment, to
        /// the leaderboard.
        /// </summary>
        public void AddScore(int score)
        {
            TotalScore += score;

            MonoSingleton<LeaderBoardManager>.Instance.PostScoreOnLeaderBoard(TotalScore);
        }

        public void AddShowedInfoCard(BaseInfo card)
        {
            if (!_showedInfoCards.Exists(x => x == card.GetName()))
            {
                _showedInfoCards.Add(card.GetName());
            }
        }

        public bool IsShowedInfoCards(BaseInfo card)
        {
            return _showedInfoCards.FirstOrDefault(x => x == card.GetName()) != null;
        }
        
        /// <summary>
        /// Peeks without removing. Returns null when the queue is empty, where TakeNextReward would
        /// throw.
        /// </summary>
        public RewardToTake GetNextReward()
        {
            return _rewardsToTake.FirstOrDefault();
        }
        
        public RewardToTake TakeNextReward()
        {
            return _rewardsToTake.Dequeue();
        }

        /// <summary>
        /// A reward whose Rewards array is empty is dropped instead of queued.
        /// </summary>
        public void SetNextReward(RewardToTake reward)
        {
            if(reward.Rewards.Length == 0 && reward.Rewards.Length == 0)
                return;
            
            _rewardsToTake.Enqueue(reward);
        }

        /// <summary>
        /// Only positive reward values are credited. They go through AddResources with events on,
        /// so each one passes through the clamped property setters and raises
        /// OnResourceCountChanged.
        /// </summary>
        public void TakeReward(RewardToTake reward)
        {
            if(reward.Rewards == null)
                return;
            
            foreach (var item in reward.Rewards)
            {
                if(item.Value > 0)
                    AddResources(item.ResourceType, item.Value);
            }
        }
        
        public int RewardToTakeCount => _rewardsToTake.Count;
        
        public void SetBallsCount(BallCategory ballCategory, int count)
        {
            _ballCounts[ballCategory] = count;
        }

        /// <summary>
        /// Converts remaining seconds to a coin price using a per-minute rate that falls as the
        /// duration grows. Rates run from 3.2 coins per minute for short waits down to 1.0 at two
        /// hours or more. The optional multiplier scales the final cost.
        /// </summary>
        public int SecondsToCoins(int seconds, float priceMultiplier = 1f)
        {
            var speedUp = new Dictionary<int, float>
            {
                { 1, 3.2f },
                { 3, 3f },
                { 5, 2.8f },
                { 7, 2.6f },
                { 10, 2.4f },
                { 15, 2.2f },
                { 20, 2f },
                { 30, 1.8f },
                { 45, 1.6f },
                { 60, 1.4f },
                { 90, 1.2f },
                { 120, 1f }
            };

            // Rounds up, so any partial minute counts as a whole minute when choosing the rate
            // tier.
            var minutes = UnityEngine.Mathf.CeilToInt(seconds / 60f);
            // The rate is taken from the highest key not above the minute count. Anything at or
            // below the first key (1) uses 3.2, and anything at or above the last key (120) uses
            // 1.0. Example: 400 seconds gives 7 minutes, so the rate is 2.6.
            var price = minutes < speedUp.Keys.Last()
                ? minutes > speedUp.Keys.First()
                    ? speedUp.Last(x => x.Key<=minutes).Value
                    : speedUp.Values.First()
                : speedUp.Values.Last();
            // The per-minute rate becomes a per-second rate, and the cost is charged on the exact
            // seconds. Continuing the example: 400 × 2.6 / 60 ≈ 17.33, which rounds up to 18.
            var priceSeconds = price / 60f;
            var output = UnityEngine.Mathf.CeilToInt(seconds * priceSeconds * priceMultiplier);
            // Sets a floor of one coin. For example, 0 seconds gives 0 × 3.2 / 60 = 0, which is
            // raised to 1.
            return UnityEngine.Mathf.Clamp(output, 1,output);
        }

        /// <summary>
        /// Writes below zero are stored as 0. A setter call like Elixir += n therefore clamps the
        /// total and also raises the change event.
        /// </summary>
        public int Elixir
        {
            get => _resources[ResourceType.Elixir];
            set
            {
                ChangeResourceCount(ResourceType.Elixir, UnityEngine.Mathf.Max(value, 0));
            }
        }
        
        public int Wood
        {
            get => _resources[ResourceType.Wood];
            set
            {
                ChangeResourceCount(ResourceType.Wood, UnityEngine.Mathf.Max(value, 0));
            }
        }
        
        public int Crystal
        {
            get => _resources[ResourceType.Crystal];
            set
            {
                ChangeResourceCount(ResourceType.Crystal, UnityEngine.Mathf.Max(value, 0));
            }
        }
        
        public int Coin
        {
            get => _resources[ResourceType.Coin];
            set
            {
                ChangeResourceCount(ResourceType.Coin, UnityEngine.Mathf.Max(value, 0));
            }
        }

        public int GetResources(ResourceType category)
        {
            return _resources[category];
        }

        /// <summary>
        /// Video-ad prices always count as affordable, because watching an ad costs nothing from
        /// the stored resources.
        /// </summary>
        public bool EnoughResource(PriceItem priceItem)
        {
            if (priceItem.Resource == ResourceType.VideoAdv)
            {
                return true;
            }
            return priceItem.Count <= GetResources(priceItem.Resource);
        }

        /// <summary>
        /// Every item must be affordable on its own. An empty price array counts as affordable.
        /// </summary>
        public bool EnoughResource(PriceItem[] price)
        {
            return price.All(priceItem => EnoughResource(priceItem));
        }

        /// <summary>
        /// The consumable check applies only when the price names a consumable other than None. The
        /// resource part is checked in every case.
        /// </summary>
        public bool EnoughResource(RepairPrice repairPrice)
        {
            if (repairPrice.Consumable.Consumable != InteractionObjectConsumable.None 
                && repairPrice.Consumable.Count > GetRepairConsumableCount(repairPrice.Consumable.Consumable))
            {
                return false;
            }
            
            return EnoughResource(repairPrice.Resources);
        }

        /// <summary>
        /// Returns false and changes nothing when the price is not affordable. A video-ad price
        /// succeeds without touching any balance.
        /// </summary>
        public bool TakeResources(PriceItem price)
        {
            if (!EnoughResource(price))
            {
                return false;
            }

            if (price.Resource == ResourceType.VideoAdv)
            {
                return true;
            }
            
            ChangeResourceCount(price.Resource, _resources[price.Resource] - price.Count);
            
            return true;
        }

        /// <summary>
        /// Checks every item first, so nothing is deducted unless the whole price is affordable.
        /// Each item is then deducted one at a time through the single-item overload.
        /// </summary>
        public bool TakeResources(PriceItem[] price)
        {
            if (!EnoughResource(price))
            {
                return false;
            }

            foreach (var item in price)
            {
                TakeResources(item);
            }

            return true;
        }

        /// <summary>
        /// Checks both the consumable and the resource part before spending either. The consumable
        /// is deducted first, then the resources.
        /// </summary>
        public bool TakeResources(RepairPrice repairPrice)
        {
            if (!EnoughResource(repairPrice))
            {
                return false;
            }

            if (repairPrice.Consumable.Consumable != InteractionObjectConsumable.None)
            {
                // Reduces the stock by the price's count. The earlier EnoughResource check means
                // the stock is at least that count here, so the result stays at zero or above.
                _repairConsumables[repairPrice.Consumable.Consumable] = UnityEngine.Mathf.Clamp(
                    _repairConsumables[repairPrice.Consumable.Consumable], 0, _repairConsumables[repairPrice.Consumable.Consumable] - repairPrice.Consumable.Count);
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new ConsumableCountChangedMessage(repairPrice.Consumable.Consumable, _repairConsumables[repairPrice.Consumable.Consumable]));
            }


            foreach (var item in repairPrice.Resources)
            {
                TakeResources(item);
            }

            return true;
        }


        /// <summary>
        /// The single write path that raises OnResourceCountChanged. It computes the delta before
        /// storing the new value, for example 10 → 7 reports -3. Video-ad writes are ignored
        /// because that type has no stored balance.
        /// </summary>
        private void ChangeResourceCount(ResourceType resourceType, int newCount)
        {
            if (resourceType == ResourceType.VideoAdv)
            {
                return;
            }
            var delta = newCount - _resources[resourceType];
            _resources[resourceType] = newCount;
            OnResourceCountChanged.Invoke(resourceType, delta);
        }

        /// <summary>
        /// Sums the stored counts only. Unlike the per-category overload, it leaves out prize
        /// buffs.
        /// </summary>
        public int GetBallCount()
        {
            return _ballCounts.Sum(x => x.Value);
        }

        public int GetBallCount(BallCategory category)
        {
            // Example: a Fire count of 2 with its prize buff set reports 3.
            int prizeValue = _prizeBuffs.TryGetValue(category, out var prize) && prize ? 1 : 0;
            switch (category)
            {
                case BallCategory.None:
                    return 0;
                case BallCategory.Simple:
                case BallCategory.Fire:
                    return _ballCounts[category] + prizeValue;
                // Categories outside Simple and Fire are logged and read as zero instead of
                // throwing.
                default:
                    UnityEngine.Debug.LogError(category);
                    return 0;
            }
        }

        public int GetEnergyCount()
        {
            return EnergySave.Count;
        }

        public int GetSpellCount(SpellCategory spellCategory)
        {
            switch (spellCategory)
            {
                case SpellCategory.Bombing:
                case SpellCategory.Wall:
                case SpellCategory.SlowTime:
                case SpellCategory.Earthshake:
                    return _spells[spellCategory];
                default:
                    UnityEngine.Debug.LogError(spellCategory);
                    return 0;
            }
        }

        public void IncreaseSpell(SpellCategory category, int count = 1)
        {
            _spells[category] += count;
        }

        /// <summary>
        /// Only a count of exactly zero stops the subtraction.
        /// </summary>
        public void DecreaseSpell(SpellCategory category, int count = 1)
        {
            if(_spells[category] == 0)
                return;

            _spells[category] -= count;
        }

        /// <summary>
        /// A free prize only raises the category's flag, so the count argument is ignored and
        /// repeat prizes do not stack. Every other increase type adds count to the real ball count.
        /// </summary>
        public void IncreaseBallCount(BallCategory category, BonusIncreaseType type, int count = 1)
        {
            if (type == BonusIncreaseType.FreePrize)
            {
                _prizeBuffs[category] = true;
            }
            else
                _ballCounts[category] += count;
            
            // The event reports the total with the buff included, and a BallProducedMessage is
            // queued for other systems either way.
            OnBonusCountIncreased.Invoke(category, type, GetBallCount(category));
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new EventSystem.Messages.BallProducedMessage(category));
        }

        /// <summary>
        /// Energy has no cap here. The speed-up event fires in addition to the count event, and
        /// only for video rewards and recovery speed-ups.
        /// </summary>
        public void IncreaseEnergyCount(EnergyIncreaseType type, int count = 1)
        {
            EnergySave.Count += count;
            OnEnergyCountIncreased.Invoke(GetEnergyCount());

            if (type == EnergyIncreaseType.VideoReward ||
                type == EnergyIncreaseType.RecoverySpeedUp)
                OnEnergySpeedUp.Invoke(type);
        }

        public void DecreaseEnergyCount(int count = 1)
        {
            EnergySave.Count -= count;
            OnEnergyCountDecreased.Invoke(GetEnergyCount());
        }
        
        /// <summary>
        /// A set prize buff absorbs one whole decrease, whatever the count, and no event is raised
        /// for it. The same happens if a decrease would take the real count below zero.
        /// </summary>
        public void DecreaseBallCount(BallCategory category, int count = 1)
        {
            if (_prizeBuffs[category])
            {
                _prizeBuffs[category] = false;
                return;
            }
            
            var lastValue = _ballCounts[category];
            if (lastValue - count < 0)
                return;
            _ballCounts[category] -= count;
            OnBallCountDecreased.Invoke(category, GetBallCount(category));
        }

        /// <summary>
        /// Creates the entry on first use. Every change enqueues a ConsumableCountChangedMessage
        /// carrying the new total.
        /// </summary>
        public void AddRepairConsumable(InteractionObjectConsumable type, int count = 1)
        {
            if (_repairConsumables.ContainsKey(type))
            {
                _repairConsumables[type] += count;
            }
            else
            {
                _repairConsumables[type] = count;
            }

            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new ConsumableCountChangedMessage(type, _repairConsumables[type]));
        }

        public int GetRepairConsumableCount(InteractionObjectConsumable type)
        {
            return _repairConsumables.ContainsKey(type) ? _repairConsumables[type] : 0;
        }

        /// <summary>
        /// With events on, the change goes through the clamped property setters. With events off,
        /// the stored value changes directly, with no clamp to zero and no event. In both branches,
        /// types other than the four listed, such as VideoAdv, are ignored.
        /// </summary>
        public void AddResources(ResourceType resourceCategory, int count, bool triggerEvents = true)
        {
            if (triggerEvents)
            {
                switch (resourceCategory)
                {
                    case ResourceType.Elixir:
                        Elixir += count;
                        break;
                    case ResourceType.Wood:
                        Wood += count;
                        break;
                    case ResourceType.Crystal:
                        Crystal += count;
                        break;
                    case ResourceType.Coin:
                        Coin += count;
                        break;
                }
            }
            else
            {
                switch (resourceCategory)
                {
                    case ResourceType.Elixir:
                    case ResourceType.Wood:
                    case ResourceType.Crystal:
                    case ResourceType.Coin:
                        _resources[resourceCategory] += count;
                        break;
                }
            }
        }
        
        /// <summary>
        /// Returns the shortfall. Example: a cost of 5 with 3 energy gives 2, and a cost of 5 with
        /// 7 energy gives 0.
        /// </summary>
        public int EnergyCountNeededToStartLevel(int energyCost)
        {
            var playerEnergy = GetEnergyCount();
            return energyCost <= playerEnergy ? 0 : energyCost - playerEnergy;
        }

        public bool IsEnoughEnergyToStartLevel(int energyCost)
        {
            return EnergyCountNeededToStartLevel(energyCost) <= 0;
        }

        /// <summary>
        /// Order matters. The stores are filled from the save first. The dialog, tutorial and quest
        /// controllers are then updated with the same data. FixQuests runs last because it reads
        /// the quest states set up here and overwrites repair-consumable counts loaded above.
        /// </summary>
        protected override void Initialize()
        {
            var data = Game.SaveManager.PlayerSaveController.Load();

            if (data.ShowedInfoCards != null && data.ShowedInfoCards.Length > 0)
            {
                _showedInfoCards.AddRange(data.ShowedInfoCards);
            }

            // Resource and spell entries from the save are written under any key, which adds new
            // keys if needed. Ball entries are kept only for the categories already in the
            // dictionary.
            foreach (var item in data.Resources)
            {
                _resources[item.Category] = item.Count;
            }

            foreach (var item in data.Balls)
            {
                if(_ballCounts.ContainsKey(item.Category))
                    _ballCounts[item.Category] = item.Count;
            }

            EnergySave = data.Energy;
            
            foreach (var item in data.Spells)
            {
                _spells[item.Category] = item.Count;
            }

            if (data.RepairConsumables != null)
            {
                foreach (var item in data.RepairConsumables)
                {
                    _repairConsumables[item.Consumable] = item.Count;
                }   
            }
            
            MonoSingleton<DialogsController>.Instance.UpdateDialogs(data);
            MonoSingleton<TutorialController>.Instance.UpdateTutorials(data);
            MonoSingleton<QuestController>.Instance.UpdateQuestsProgress(data.LastRefreshDate, data);

            if (data.RewardsToTake != null)
            {
                foreach (var item in data.RewardsToTake)
                {
                    _rewardsToTake.Enqueue(item);
                }
            }

            IsRatedApp = data.IsRatedApp;
            IsPaying = data.IsPaying;
            TotalScore = data.TotalScore;
            
            FixQuests();
        }
        
        
        public void OnLevelExit()
        {
            ResetAllPrizes();
        }

        private void ResetAllPrizes()
        {
            // Enumerates a copy of the keys so that the dictionary can be written to inside the
            // loop.
            var tmpCollection = new List<BallCategory>(_prizeBuffs.Keys);
            
            foreach (var item in tmpCollection)
            {
                _prizeBuffs[item] = false;
            }
        }

        /// <summary>
        /// Brings house consumables and the consumable stock into line with each building-upgrade
        /// quest. Finished quests clear their consumable from every house and set the stock to 0.
        /// Pending, closed and sleeping quests are left alone. Any other state reassigns the
        /// consumable house by house.
        /// </summary>
        private void FixQuests()
        {
            var upgradeBuildings = MonoSingleton<QuestController>.Instance.QuestManager.MiddleTimeQuests
                .Where(x => x.Category == MiddleTimeQuestCategory.UpgradeBuilding).ToList();

            foreach (var quest in upgradeBuildings)
            {
                // The cast relies on every quest of the UpgradeBuilding category being an
                // UpgradeBuildingQuest. A different type would throw here.
                var upgradeBuildingQuest = (UpgradeBuildingQuest) quest;

                if (quest.QuestState == Quests.Enums.QuestState.Finished)
                {
                    UnityEngine.Debug.Log("Fixing finished quest " + upgradeBuildingQuest.Name);
                        
                    // Every house still carrying this quest's consumable is cleared, and all its
                    // levels are marked complete, so the finished quest leaves nothing pending on
                    // the map.
                    var makeFinishedHouses = Game.MapManager.GetHouseModelsWithConsumable(upgradeBuildingQuest.InteractionObjectConsumable);
                        
                    foreach (var house in makeFinishedHouses)
                    {
                        house.SetConsumable(InteractionObjectConsumable.None);
                    }

                    foreach (var level in upgradeBuildingQuest.LevelsList)
                    {
                        level.IsComplete = true;
                    }
                    _repairConsumables[upgradeBuildingQuest.InteractionObjectConsumable] = 0;
                }
                else if (quest.QuestState == Quests.Enums.QuestState.Pending || quest.QuestState == Quests.Enums.QuestState.Closed
                         || quest.QuestState == Quests.Enums.QuestState.Sleeping)
                {
                    continue;
                }
                else
                {
                    UnityEngine.Debug.Log("Fixing activated quest " + upgradeBuildingQuest.Name);
                    var consumable = upgradeBuildingQuest.InteractionObjectConsumable;
                        
                    var notActivatedHouses = Game.MapManager.GetHouseModelsWithConsumable(consumable);
 
                    // Houses carrying the consumable but not listed among the quest's levels lose
                    // it.
                    foreach (var house in notActivatedHouses)
                    {
                        if (upgradeBuildingQuest.LevelsList.All(x => x.LevelId != house.Settings.Id))
                        {
                            house.SetConsumable(InteractionObjectConsumable.None);
                        }
                    }
 
                    // Houses for completed levels are cleared, and houses for open levels get the
                    // consumable. This leaves the consumable on exactly the open levels' houses,
                    // apart from ids that GetHouseById does not resolve.
                    var finishedLevels = upgradeBuildingQuest.LevelsList.Where(level => level.IsComplete).ToArray();
                    for (int i = 0; i < finishedLevels.Length; i++)
                    {
                        var house = Game.MapManager.GetHouseById(finishedLevels[i].LevelId);
                        if (house != null)
                        {
                            house.SetConsumable(InteractionObjectConsumable.None);
                        }
                    }
 
                    var notFinishedLevels = upgradeBuildingQuest.LevelsList.Where(level => !level.IsComplete).ToArray();
                    for (int i = 0; i < notFinishedLevels.Length; i++)
                    {
                        var house = Game.MapManager.GetHouseById(notFinishedLevels[i].LevelId);
                        if (house != null)
                        {
                            house.SetConsumable(consumable);
                        }
                    }
 
                    // Stock is the consumable units not yet placed on a house. Example: a quest
                    // with 5 levels and 3 houses still carrying the consumable gives a stock of 2.
                    _repairConsumables[consumable] = upgradeBuildingQuest.LevelsList.Count - Game.MapManager.GetHouseModelsWithConsumable(consumable).Length;
                }
            }
        }
    }
}
