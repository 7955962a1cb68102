/*
 * A chest that is always available and chooses between two fixed reward sets by how far the map
 * has progressed. It reopens after a cooldown counted in minutes from the last opening. The base
 * class drives the popup, collection and saving around these answers.
 */
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class AdvChestObject : BaseChestObject
    {
        private AdvChestData _settings;
        public AdvChestObject(ChestSaveData chestSaveData, AdvChestData chestSettings) : base(ChestBonusType.Adv, chestSaveData.TimeLastOpened)
        {
            _settings = chestSettings;
        }

        /// <summary>
        /// The last opened house id must be strictly greater than MilestoneLevelId for the later
        /// set: with a milestone of 5, house 5 still gets RewardBeforMilestone and house 6 gets
        /// RewardAfterMilestone.
        /// </summary>
        public override PriceItem[] GetRewardItems()
        {
            int lastOpenedHouseId = Game.MapManager.GetLastOpenedHouseId();

            if (lastOpenedHouseId > _settings.MilestoneLevelId)
            {
                return _settings.RewardAfterMilestone;
            }

            return _settings.RewardBeforMilestone;
        }

        public override bool IsAvalilable()
        {
            return true;
        }

        public override int SecondsToChestReady()
        {
            if (_settings == null)
            {
                Debug.LogError("Adv chest settings is null");
                return 0;
            }

            // The cooldown is in seconds. With 30 minutes the timer is 1800; opened at 1000 and
            // now 1600 gives 1000 - 1600 + 1800 = 1200 seconds left. The clamp keeps the result
            // within 0..1800, and a TimeLastOpened of zero or less counts as ready at once.
            var chestCollectTimer = _settings.MinsToOpenNextChest * 60;
            return TimeLastOpened <= 0
                ? 0
                : Mathf.Clamp(TimeLastOpened - Game.CurrentUnixTimestamp() + chestCollectTimer, 0, chestCollectTimer);
        }
    }
}
