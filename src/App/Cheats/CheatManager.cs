/*
 * Provides debug-only operations on game state as a singleton, called from the cheat panel's
 * buttons. Each method reaches into the global Game facade (player, map, scene, advertising) or
 * the energy singleton and makes one change. These changes include wiping the save, completing
 * levels, destroying bricks, raising or zeroing resources, spells and energy, and resetting chest
 * and advertising timers. Levels are completed by enqueuing LevelCompleteMessage through the
 * messaging system, not applied directly. The class keeps no state of its own.
 */
using System.IO;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Bricks;
using Welvalin.Map.CookingSlots.Singletones;
using Welvalin.Map.Houses.Models;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.App.Cheats
{
    public class CheatManager : MonoSingleton<CheatManager>
    {
        /// <summary>
        /// Empties the save file instead of deleting it and deletes every PlayerPrefs key, and Save
        /// writes that deletion to disk right away. State already loaded in memory is untouched,
        /// which is why the panel asks for a reload afterwards.
        /// </summary>
        public void ResetSave()
        {
            File.WriteAllText(Game.ClearSaveFilePath, string.Empty);
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        /// <summary>
        /// When no house matches the id, nothing is queued.
        /// </summary>
        public void FinishLevel(int levelId)
        {
            HouseModel levelToFinish = Game.MapManager.GetHouseById(levelId);
            if (levelToFinish != null)
                MessagingSystem.Instance.EnqueueMessage(new LevelCompleteMessage(levelToFinish.Settings.Id, 102));
        }

        /// <summary>
        /// Works only in the arcanoid scene: each brick found receives damage equal to its current
        /// health, and scenes without bricks do nothing.
        /// </summary>
        public void DestroyAllBricks()
        {
            if (!Game.SceneManager.IsInArcanoid)
                return;
            
            var bricks = FindObjectsOfType<Brick>();
            foreach (var brick in bricks)
                brick.CauseDamage(brick.Health);
        }

        /// <summary>
        /// Queues one completion message per house in the episode, passing the extra true argument
        /// that FinishLevel does not pass.
        /// </summary>
        public void FinishAllLevelOnEpisode(int episodeId)
        {
            HouseModel[] levelsToFinish = Game.MapManager.GetHouseModelsByEpisode(episodeId);
            foreach (HouseModel levelToFinish in levelsToFinish)
                MessagingSystem.Instance.EnqueueMessage(new LevelCompleteMessage(levelToFinish.Settings.Id, 9999, true));
        }

        /// <summary>
        /// Calls AddResources with 999999 for each of the four resource types.
        /// </summary>
        public void SetMaximumResources()
        {
            Game.Player.AddResources(ResourceType.Elixir, 999999);
            Game.Player.AddResources(ResourceType.Wood,   999999);
            Game.Player.AddResources(ResourceType.Crystal,999999);
            Game.Player.AddResources(ResourceType.Coin,   999999);
        }

        /// <summary>
        /// Reads the current amount of each of the four resources and takes exactly that much in a
        /// single TakeResources call, which brings each one to zero.
        /// </summary>
        public void ResetResources()
        {
            PlayerManager player = Game.Player;
            PriceItem[] countToDecrease = new []
            {
                new PriceItem { Resource = ResourceType.Elixir, Count = Game.Player.GetResources(ResourceType.Elixir) },
                new PriceItem { Resource = ResourceType.Wood, Count = Game.Player.GetResources(ResourceType.Wood) },
                new PriceItem { Resource = ResourceType.Crystal, Count = Game.Player.GetResources(ResourceType.Crystal) },
                new PriceItem { Resource = ResourceType.Coin, Count = Game.Player.GetResources(ResourceType.Coin) }
            };

            player.TakeResources(countToDecrease);
        }

        public void SetMaximumEnergy()
        {
            EnergyRecoveryManager.Instance.EnergyRecoverySlot.SetMaximumCount();
        }

        public void ResetEnergy()
        {
            EnergyRecoveryManager.Instance.EnergyRecoverySlot.ResetCount();
        }

        /// <summary>
        /// Each chest is made ready only when its IsAvalilable check passes; the early return below
        /// skips only the daily chest.
        /// </summary>
        public void ResetChestTimer()
        {
            var chest = Game.MapManager.AdvChest;
            if (chest.IsAvalilable())
                chest.MakeReadyToOpen();

            var dailyChest = Game.MapManager.DailyChest;
            if (!dailyChest.IsAvalilable())
                return;
            
            dailyChest.MakeReadyToOpen();
        }

        public void ResetAdvertisingViewHistory()
        {
            Game.AdvertisingManager.ClearWatchStatistic();
        }

        public void SetAdvertisingViewHistory()
        {
            Game.AdvertisingManager.SetWatchStatisticToMaxLimit();
        }

        /// <summary>
        /// Adds 10 to each of the four spell categories.
        /// </summary>
        public void SetSpells()
        {
            Game.Player.IncreaseSpell(SpellCategory.Bombing, 10);
            Game.Player.IncreaseSpell(SpellCategory.Earthshake, 10);
            Game.Player.IncreaseSpell(SpellCategory.SlowTime, 10);
            Game.Player.IncreaseSpell(SpellCategory.Wall, 10);
        }

        /// <summary>
        /// Passes each category's current count to DecreaseSpell, so every spell count drops to
        /// zero.
        /// </summary>
        public void ResetSpells()
        {
            Game.Player.DecreaseSpell(SpellCategory.Bombing, Game.Player.GetSpellCount(SpellCategory.Bombing));
            Game.Player.DecreaseSpell(SpellCategory.Earthshake, Game.Player.GetSpellCount(SpellCategory.Earthshake));
            Game.Player.DecreaseSpell(SpellCategory.SlowTime, Game.Player.GetSpellCount(SpellCategory.SlowTime));
            Game.Player.DecreaseSpell(SpellCategory.Wall, Game.Player.GetSpellCount(SpellCategory.Wall));
        }
    }
}
