using System.Collections.Generic;
using System.Linq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.Houses.Json;
using Welvalin.Map.Houses.Save;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Map.Houses.Models
{
    public class HouseModel
    {
        public QAction<InteractionObjectConsumable> OnConsumableChanged = new QAction<InteractionObjectConsumable>();
        public QAction<int> OnLevelUpgraded = new QAction<int>();
        public QAction<HouseStatus> OnStatusChanged = new QAction<HouseStatus>();

        public HouseModel(HouseData settings, HouseSaveData saveData)
        {
            Settings = settings;
            if (saveData == null)
            {
                return;
            }

            Level = saveData.Level;
            Points = saveData.Points;
            TimesCompleted = saveData.TimesCompleted;
            TimesLost = saveData.TimesLost;
            LevelTimesCompleted = saveData.LevelTimesCompleted;
            Consumable = saveData.Consumable;
        }

        #region Properties

        public HouseData Settings { get; private set; }

        public HouseStatus Status { get; private set; }

        public int Level { get; private set; }

        public int Points { get; private set; }

        public int TimesCompleted { get; private set; }

        public int TimesLost { get; private set; }

        public int LevelTimesCompleted { get; private set; }

        public InteractionObjectConsumable Consumable { get; private set; }

        private HouseLevelSettings LevelSettings
        {
            get { return Settings.Levels[Mathf.Min(Level, Settings.Levels.Length - 1)]; }
        }

        #endregion

        public bool IsOpened()
        {
            return Status == HouseStatus.Opened;
        }

        public bool IsCurrent()
        {
            return Status == HouseStatus.Current;
        }

        public bool IsBlocked()
        {
            return Status == HouseStatus.Blocked;
        }

        public bool IsAllowedToPlay()
        {
            return IsOpened() || IsCurrent();
        }

        public bool IsWonOnlyOnce()
        {
            return TimesCompleted == 1;
        }

        public bool IsEmptyHouse()
        {
            return Level == 0 && Points == 0 && TimesCompleted == 0 && TimesLost == 0 &&
                   Consumable == InteractionObjectConsumable.None;
        }

        public bool HasBossOnCurrentLevel()
        {
            return Settings.HasBoss && Level == 0;
        }

        public bool HasAvailableUpgrade()
        {
            return Level + 1 < Settings.Levels.Length;
        }

        public PriceItem[] GetUpgradePrice()
        {
            return Settings.Levels[Level + 1].UpgradePrice;
        }

        public void UpgradeLevel()
        {
            Level++;
            LevelTimesCompleted = 0;
            OnLevelUpgraded.Invoke(Level);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new UpgrateHouseMessage(Settings.Id, Level), 0f);
        }

        public int GetEnergyCost()
        {
            if (Consumable != InteractionObjectConsumable.None)
            {
                return Settings.EnergyCost.Consumable;
            }
            return TimesCompleted == 0 ? Settings.EnergyCost.First : Settings.EnergyCost.Repeat;
        }

        public int GetBallsCount()
        {
            return LevelSettings.BallsCount;
        }

        public float GetLevelResourcesRate()
        {
            var rates = LevelSettings.ResourceRates;
            return rates == null || rates.Length == 0 ? 1f : rates[Mathf.Min(LevelTimesCompleted, rates.Length - 1)];
        }

        public LevelResources GetLevelResources()
        {
            var resources = LevelSettings.Resources;
            var rate = GetLevelResourcesRate();
            return new LevelResources
            {
                Coin = Mathf.RoundToInt(resources.Coin * rate),
                Elixir = Mathf.RoundToInt(resources.Elixir * rate),
                Wood = Mathf.RoundToInt(resources.Wood * rate),
                Crystal = Mathf.RoundToInt(resources.Crystal * rate)
            };
        }

        public float[] StarFillAmount()
        {
            return StarFillAmountByPoints(Points);
        }

        public float[] StarFillAmountByPoints(int points)
        {
            var stars = LevelSettings.Stars;
            var fillAmount = new float[stars.Length];
            var starFrom = 0;
            for (var i = 0; i < stars.Length; i++)
            {
                fillAmount[i] = Mathf.Clamp01((points - starFrom) / (float)(stars[i] - starFrom));
                starFrom = stars[i];
            }
            return fillAmount;
        }

        public void SetConsumable(InteractionObjectConsumable consumable)
        {
            Consumable = consumable;
            OnConsumableChanged.Invoke(consumable);
        }

        public void CompleteLevel(int points)
        {
            Points += points;
            TimesCompleted++;
            if (Level == 0)
            {
                Level = 1;
            }
            else
            {
                LevelTimesCompleted++;
            }
        }

        public void OnLevelLost()
        {
            TimesLost++;
        }

        public void RecalculateStatus(Dictionary<int, HouseModel> houses, List<InteractionBaseObject> interactionObjects)
        {
            HouseModel previousHouse;
            HouseStatus status;
            if (TimesCompleted > 0)
            {
                status = HouseStatus.Opened;
            }
            else if (houses.TryGetValue(Settings.Id - 1, out previousHouse) && previousHouse.TimesCompleted == 0)
            {
                status = HouseStatus.Closed;
            }
            else
            {
                var blocker = interactionObjects.FirstOrDefault(o => o.Settings.Alias == Settings.BlockerAlias);
                status = blocker != null && !blocker.IsWorking() ? HouseStatus.Blocked : HouseStatus.Current;
            }

            if (status == Status)
            {
                return;
            }

            Status = status;
            OnStatusChanged.Invoke(status);
            if (status == HouseStatus.Current)
            {
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new LevelUnlockMessage(Settings.Id), 0f);
            }
        }

        public HouseSaveData CreateSaveData()
        {
            return new HouseSaveData(this);
        }
    }
}
