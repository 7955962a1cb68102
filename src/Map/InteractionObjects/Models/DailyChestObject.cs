/*
 * A chest that opens only once a configured house is opened, and that has a timed cooldown. Its
 * reward comes from a list of steps. On each collection the step moves forward by one while the
 * map's finished-level count stays within a per-house limit, and otherwise restarts at zero. The
 * chosen step is kept in CurrentRewardId, which is loaded from save data.
 */
using System.Linq;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class DailyChestObject : BaseChestObject
    {
        public DailyChestData Settings;
        private readonly MapManager _mapManager;

        public DailyChestObject(MapManager mapManager, ChestSaveData chestSaveData, DailyChestData chestSettings) : base(ChestBonusType.Daily, chestSaveData.TimeLastOpened)
        {
            _mapManager = mapManager;
            Settings = chestSettings;
            CurrentRewardId = chestSaveData.CurrentRewardId;
        }

        /// <summary>
        /// The step is computed before base.CollectReward, because the base stamps TimeLastOpened
        /// and the chest stops counting as ready. Storing it afterwards means GetRewardItems,
        /// during the cooldown, shows the step that was just granted.
        /// </summary>
        public override void CollectReward()
        {
            var rewardStep = GenerateRewardStep();
            base.CollectReward();
            CurrentRewardId = rewardStep;
        }

        public override PriceItem[] GetRewardItems()
        {
            // While the chest is ready this previews the next step; during the cooldown it shows
            // the stored step.
            var rewardStep = EnoughTimeSinceLastOpening() ? GenerateRewardStep() : CurrentRewardId;
            return Settings.RewardSteps[rewardStep].Reward;
        }

        /// <summary>
        /// Looks up the LevelToGameCount entry for the last opened house, and with no entry returns
        /// step 0. With CurrentRewardId 2, LevelFinishedCount 3 and Count 5 the result is 3,
        /// clamped to the last RewardSteps index. With LevelFinishedCount 6 the result is 0, and a
        /// negative CurrentRewardId also gives 0.
        /// </summary>
        private int GenerateRewardStep()
        {
            var lastOpenedHouse = _mapManager.GetLastOpenedHouseId();
            var countsBetweenRewards = Settings.LevelToGameCount.FirstOrDefault(x => x.Level == lastOpenedHouse);
            if (countsBetweenRewards == null)
            {
                return 0;
            }

            var nextStepId = 0;
            if (Game.SaveManager.MapSaveController.MapData.LevelFinishedCount <= countsBetweenRewards.Count && CurrentRewardId >= 0)
            {
                nextStepId = CurrentRewardId + 1;
            }

            return Mathf.Clamp(nextStepId, 0, Settings.RewardSteps.Length - 1);
        }

        /// <summary>
        /// If the manager or settings are missing, this logs an error and reports the chest
        /// unavailable. If no house has OpenerHouseId, the chest counts as available.
        /// </summary>
        public override bool IsAvalilable()
        {
            if (_mapManager == null || Settings == null)
            {
                Debug.LogErrorFormat("MapManager is null: {0}, Settings is null: {1}", _mapManager == null, Settings == null);
                return false;
            }
            var requiredHouseForOpenChest = _mapManager.GetHouseById(Settings.OpenerHouseId);
            return requiredHouseForOpenChest == null || _mapManager.GetHouseById(Settings.OpenerHouseId).IsOpened();
        }

        /// <summary>
        /// Returns zero when settings are missing or the chest was never opened. Otherwise it gives
        /// the remaining seconds, clamped to 0..MinsToOpenNextChest*60.
        /// </summary>
        public override int SecondsToChestReady()
        {
            if (Settings == null)
            {
                Debug.LogError("Daily chest settings is null");
                return 0;
            }

            var chestCollectTimer = Settings.MinsToOpenNextChest * 60;
            return TimeLastOpened <= 0
                ? 0
                : Mathf.Clamp(TimeLastOpened - Game.CurrentUnixTimestamp() + chestCollectTimer, 0, chestCollectTimer);
        }
    }
}
