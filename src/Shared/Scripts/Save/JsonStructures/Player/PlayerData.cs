/*
 * Holds the player's saved inventory, energy and flags, and can be built two ways. The
 * parameterless constructor gives a new player's starting state. The JSONObject constructor reads
 * a save through the PlayerSerialization readers. Quest, dialog and tutorial sections are kept as
 * raw JSON, so they can be carried through and written back unchanged by
 * PlayerSerialization.ToJson.
 */
using System;
using System.Runtime.CompilerServices;
using Welvalin.Balls.Enums;
using Welvalin.Map.CookingSlots.Save;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Player
{
    [Serializable]
    public class PlayerData
    {
        public EnergySave Energy;
        public ResourceCategoryItem[] Resources;
        public RewardToTake[] RewardsToTake;
        public BallCategoryItem[] Balls;
        public SpellCategoryItem[] Spells;
        /// <summary>
        /// Holds DateTime.ToBinary output, not a Unix timestamp.
        /// </summary>
        public long LastRefreshDate;
        public RepairConsumable[] RepairConsumables;
        public string[] ShowedInfoCards;
        public bool IsRatedApp;
        public bool IsPaying;
        public int TotalScore;

        // For migration.
        public JSONObject DialogsJsonData;
        public JSONObject TutorialJsonData;
        public JSONObject ActiveQuestsJsonData;
        public JSONObject QuestsJsonData;

        public PlayerData()
        {
            Energy = new EnergySave();
            Resources = new[]
            {
                new ResourceCategoryItem {Category = ResourceType.Elixir, Count = 0},
                new ResourceCategoryItem {Category = ResourceType.Wood, Count = 0},
                new ResourceCategoryItem {Category = ResourceType.Crystal, Count = 0},
                new ResourceCategoryItem {Category = ResourceType.Coin, Count = 0},
            };
            // A new player starts with 10 simple balls, no fire balls and 3 of each of the four
            // spells; all four resources start at zero.
            Balls = new[]
            {
                new BallCategoryItem {Category = BallCategory.Simple, Count = 10 },
                new BallCategoryItem { Category = BallCategory.Fire, Count = 0 },
            };
            Spells = new[]
            {
                new SpellCategoryItem { Category = SpellCategory.SlowTime, Count = 3 },
                new SpellCategoryItem { Category = SpellCategory.Wall, Count = 3 },
                new SpellCategoryItem { Category = SpellCategory.Earthshake, Count = 3 },
                new SpellCategoryItem { Category = SpellCategory.Bombing, Count = 3 },
            };

            RewardsToTake = new RewardToTake[0];
            ShowedInfoCards = new string[0];
            RepairConsumables = new RepairConsumable[0];

            // ToBinary stores the DateTime kind along with the ticks, so the value must be read
            // back with DateTime.FromBinary.
            LastRefreshDate = DateTime.Now.ToBinary();
            IsRatedApp = false;
            IsPaying = false;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public PlayerData(JSONObject data)
        {
            // The array readers return empty arrays for a JSON null section rather than failing.
            Resources = data.GetResources();
            Balls = data.GetBalls();
            Spells = data.GetSpells();
            RewardsToTake = data.GetRewardsToTake();
            ShowedInfoCards = data.GetShowedInfoCards();
            RepairConsumables = data.GetRepairConsumables();
            LastRefreshDate = data["LastRefreshDate"].i;
            IsRatedApp = data.GetIsAppRated();
            IsPaying = data.GetIsPayingUser();
            // Saves written without a TotalScore field load with a score of zero.
            TotalScore = data.HasField("TotalScore") ? (int)data["TotalScore"].i : 0;
            Energy = data.GetEnergySave();
            
            // A raw section is kept only when it is not JSON null; otherwise its field stays null.
            if (!data["Quests"].IsNull)
            {
                QuestsJsonData = data["Quests"];
            }
            if (!data["ActiveQuests"].IsNull)
            {
                ActiveQuestsJsonData = data["ActiveQuests"];
            }
            if (!data["Dialogs"].IsNull)
            {
                DialogsJsonData = data["Dialogs"];
            }
            if (!data["Tutorial"].IsNull)
            {
                TutorialJsonData = data["Tutorial"];
            }
        }
    }
}
#pragma warning restore 618
