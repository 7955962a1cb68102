/*
 * Shared chest flow. TryCollectReward checks availability and cooldown, then opens a ChestPopup
 * listing the reward items. The popup's callback grants the items, stamps the opening time and
 * saves player and map data. Subclasses supply the reward list, availability and seconds until
 * ready, and a chest is ready exactly when SecondsToChestReady returns zero. TimeLastOpened holds
 * Unix seconds, with zero meaning never opened.
 */
using System;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models
{
    public abstract class BaseChestObject
    {
        /// <summary>
        /// Reward step index that subclasses with rotating rewards keep here; the base class never
        /// reads it.
        /// </summary>
        public int CurrentRewardId;
        protected BaseChestObject(ChestBonusType chestBonusType, int timeLastOpened)
        {
            ChestType = chestBonusType;
            TimeLastOpened = timeLastOpened;
        }

        /// <summary>
        /// Runs after TimeLastOpened has been set to the current time, so listeners see the new
        /// opening time.
        /// </summary>
        public System.Action OnCollected = () => { };
        public ChestBonusType ChestType { get; private set; }
        public int TimeLastOpened { get; protected set; }


        public bool IsNeverOpened()
        {
            return TimeLastOpened == 0;
        }

        /// <summary>
        /// Items are granted before the timestamp changes, so GetRewardItems still sees the chest
        /// as ready. The first-opening flag must be read before the overwrite, because
        /// TimeLastOpened is nonzero afterwards. The ChestOpenedMessage is queued with a 2f delay.
        /// </summary>
        public virtual void CollectReward()
        {
            foreach (var priceItem in GetRewardItems())
            {
                Game.Player.AddResources(priceItem.Resource, priceItem.Count);
            }

            var neverOpenedBefore = IsNeverOpened();
            TimeLastOpened = Game.CurrentUnixTimestamp();
            OnCollected();
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
                new ChestOpenedMessage(ChestType, neverOpenedBefore),2f);
        }

        /// <summary>
        /// Only Adv and Daily chests have a description; any other ChestType throws
        /// ArgumentOutOfRangeException before the popup opens. The reward items shown are read at
        /// this moment.
        /// </summary>
        public void OpenInterfaceForReward(bool needintermadiateWindow = true)
        {
            string description;
            switch (ChestType)
            {
                case ChestBonusType.Adv:
                    description = I2.Loc.ScriptLocalization.Main.modal_chest_adv_desc;
                    break;
                case ChestBonusType.Daily:
                    description = I2.Loc.ScriptLocalization.Main.modal_chest_daily_desc;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            ChestPopup.Open(GetRewardItems(), description, OnRewardCollect, this, needintermadiateWindow);
        }

        /// <summary>
        /// The popup callback. Both save controllers run after collection, so the granted resources
        /// and the new opening time are saved together.
        /// </summary>
        private void OnRewardCollect()
        {
            CollectReward();

            Game.SaveManager.PlayerSaveController.Save();
            Game.SaveManager.MapSaveController.Save();
        }

        /// <summary>
        /// Does nothing, with no message, while the chest is unavailable or still cooling down.
        /// </summary>
        public void TryCollectReward(bool needintermadiateWindow = true)
        {
            if (!IsAvalilable() || !IsReadyToOpen())
            {
                return;
            }

            OpenInterfaceForReward(needintermadiateWindow);
        }

        public bool IsReadyToOpen()
        {
            return IsAvalilable() && EnoughTimeSinceLastOpening();
        }

        protected bool EnoughTimeSinceLastOpening()
        {
            return SecondsToChestReady() == 0;
        }

        public string TimeToChestReadyFormatted()
        {
            return FormatChestTimer(SecondsToChestReady());
        }

        /// <summary>
        /// 3725 seconds gives 1 hour, (3725 - 3600) / 60 = 2 minutes and 5 seconds, so "01:02:05".
        /// With withHour false the hours are still subtracted, so the same input gives "02:05".
        /// </summary>
        public static string FormatChestTimer(int secondsToChestReady, bool withHour = true)
        {
            var outputHours = Mathf.FloorToInt(secondsToChestReady / 60f / 60f);
            var outputMinutes = Mathf.FloorToInt((secondsToChestReady - outputHours * 60 * 60) / 60f);
            var outputSeconds = secondsToChestReady - 60 * outputMinutes - 3600 * outputHours;
            return withHour ? $"{outputHours:00}:{outputMinutes:00}:{outputSeconds:00}" : $"{outputMinutes:00}:{outputSeconds:00}";
        }

        public abstract PriceItem[] GetRewardItems();

        public abstract bool IsAvalilable();

        public abstract int SecondsToChestReady();

        /// <summary>
        /// Moves TimeLastOpened back by the remaining seconds, so the cooldown formula then gives
        /// zero. For example, 1200 seconds left with TimeLastOpened 1000 gives -200, which is
        /// clamped to 0; IsNeverOpened then returns true.
        /// </summary>
        public void MakeReadyToOpen()
        {
            int secondsToChestReady = SecondsToChestReady();
            if (secondsToChestReady <= 0)
            {
                return;
            }

            TimeLastOpened -= secondsToChestReady;
            if (TimeLastOpened < 0)
            {
                TimeLastOpened = 0;
            }
        }
    }
}
