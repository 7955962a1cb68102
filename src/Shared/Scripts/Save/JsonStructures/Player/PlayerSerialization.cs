/*
 * Converts player save data to and from JSONObject with extension methods. PlayerData.ToJson
 * writes each inventory array through the per-item ToJson overloads, takes energy from the live
 * player and stores the raw quest, dialog and tutorial sections as they were loaded. The Get
 * readers mirror it key by key and are called from the PlayerData constructor. Readers for
 * optional or newer fields return empty arrays, false or zero when a field is absent, so older
 * saves still load. Keys held in constants are shared by reader and writer, so changing one
 * changes how every stored save is read.
 */
using System;
using System.Runtime.CompilerServices;
using Welvalin.Balls.Enums;
using Welvalin.Map.CookingSlots.Save;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Shared.Scripts.Enums;

#pragma warning disable 618
namespace Welvalin.Shared.Scripts.Save.JsonStructures.Player
{
    public static class PlayerSerialization
    {
        /// <summary>
        /// Resources, balls and spells all use these two keys, so the three category item types
        /// share one JSON shape.
        /// </summary>
        private const string CountKey = "Count";
        private const string CategoryKey = "Category";
        private const string LevelIdKey = "LevelId";
        private const string RewardsKey = "Rewards";
        private const string ResourceTypeKey = "ResourceType";
        private const string ValueKey = "Value";

        private const string RepairConsumablesField = "RepairConsumables";

        /// <summary>
        /// This stored key differs from the PlayerData field name IsRatedApp; the writer and
        /// GetIsAppRated both go through this constant.
        /// </summary>
        private const string IsAppRatedKey = "AppRate";
        private const string IsPayingUserKey = "IsPaying";

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static JSONObject ToJson(this PlayerData data)
        {
            // Arrays are written in their in-memory order, and the readers rebuild them by index,
            // so order round-trips.
            JSONObject jsonObject = new JSONObject();

            JSONObject resource = new JSONObject(JSONObject.Type.ARRAY);
            foreach (ResourceCategoryItem item in data.Resources)
            {
                resource.Add(item.ToJson());
            }
            jsonObject.AddField("Resources", resource);

            JSONObject rewardsToTake = new JSONObject(JSONObject.Type.ARRAY);
            foreach (RewardToTake item in data.RewardsToTake)
            {
                rewardsToTake.Add(item.ToJson());
            }
            jsonObject.AddField("RewardsToTake", rewardsToTake);

            JSONObject balls = new JSONObject(JSONObject.Type.ARRAY);
            foreach (BallCategoryItem item in data.Balls)
            {
                balls.Add(item.ToJson());
            }
            jsonObject.AddField("Balls", balls);

            JSONObject spells = new JSONObject(JSONObject.Type.ARRAY);
            foreach (SpellCategoryItem item in data.Spells)
            {
                spells.Add(item.ToJson());
            }
            jsonObject.AddField("Spells", spells);

            JSONObject showedInfoCards = new JSONObject(JSONObject.Type.ARRAY);
            foreach (string card in data.ShowedInfoCards)
            {
                showedInfoCards.Add(card);
            }
            jsonObject.AddField("ShowedInfoCards", showedInfoCards);

            JSONObject repairConsumables = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var repairConsumable in data.RepairConsumables)
            {
                repairConsumables.Add(repairConsumable.ToJson());
            }
            jsonObject.AddField(RepairConsumablesField, repairConsumables);

            // The passed object's Energy is replaced with the live player's energy before writing,
            // so the save reflects current game state rather than whatever Energy the object held.
            data.Energy = Game.Player.EnergySave;
            {
                int maxEnergy = Game.MapManager.SettingsController.EnergyRecoverySettings.MaxAmount;
                // A zero start time with energy below the maximum leaves recovery with no starting
                // point, so the start is stamped with the current time and offline recovery counts
                // from this save. Example: maximum 5, count 3, StartedAt 0 gives StartedAt equal
                // to the current Unix time.
                if (data.Energy.StartedAt == 0 && data.Energy.Count < maxEnergy)
                {
                    UnityEngine.Debug.LogError("Logic error. Will produce nothing while offline");
                    data.Energy.StartedAt = Game.CurrentUnixTimestamp();
                }
            }
            // Written after the adjustment above, so the saved energy carries the new start time.
            jsonObject.AddField("Energy", data.Energy.ToJson());

            jsonObject.AddField("LastRefreshDate", data.LastRefreshDate);
            // Raw sections kept from loading are written back as they were read.
            jsonObject.AddField("Dialogs", data.DialogsJsonData);
            jsonObject.AddField("ActiveQuests", data.ActiveQuestsJsonData);
            jsonObject.AddField("Quests", data.QuestsJsonData);
            jsonObject.AddField("Tutorial", data.TutorialJsonData);
            jsonObject.AddField(IsAppRatedKey, data.IsRatedApp);
            jsonObject.AddField(IsPayingUserKey, data.IsPaying);
            jsonObject.AddField("TotalScore", data.TotalScore);
            return jsonObject;
        }

        /// <summary>
        /// Stores the level id as a number and the rewards as an array of small objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static JSONObject ToJson(this RewardToTake data)
        {
            JSONObject result = new JSONObject();

            result.AddField(LevelIdKey, data.LevelId);

            JSONObject rewards = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var r in data.Rewards)
            {
                // Both reward fields are stored as decimal strings, for example type 3 and value
                // 50 become "3" and "50"; GetRewards parses them back with int.Parse, so the two
                // must keep the same format.
                rewards.Add(new JSONObject(new System.Collections.Generic.Dictionary<string, string>()
                {
                    {ResourceTypeKey, ((int)r.ResourceType).ToString()},
                    {ValueKey, r.Value.ToString()},
                }));
            }
            
            result.AddField(RewardsKey, rewards);

            return result;
        }

        /// <summary>
        /// Category is stored as the enum's integer value, here and in the ball and spell
        /// overloads, so renumbering an enum changes what stored numbers mean.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static JSONObject ToJson(this ResourceCategoryItem data)
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField(CountKey, data.Count);
            jsonObject.AddField(CategoryKey, (int)data.Category);
            return jsonObject;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static JSONObject ToJson(this BallCategoryItem data)
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField(CountKey, data.Count);
            jsonObject.AddField(CategoryKey, (int)data.Category);
            return jsonObject;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static JSONObject ToJson(this SpellCategoryItem data)
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField(CountKey, data.Count);
            jsonObject.AddField(CategoryKey, (int)data.Category);
            return jsonObject;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PlayerData GetPlayerData(this JSONObject data)
        {
            return new PlayerData(data);
        }

        /// <summary>
        /// A JSON null section gives an empty array. Each element's Category and Count are read as
        /// longs, cast to int, and Category is then cast to the enum.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ResourceCategoryItem[] GetResources(this JSONObject baseData)
        {
            JSONObject resources = baseData["Resources"];
            if (resources.IsNull)
            {
                return new ResourceCategoryItem[0];
            }
            ResourceCategoryItem[] items = new ResourceCategoryItem[resources.Count];
            for (int i = 0; i < resources.Count; i++)
            {
                JSONObject resource = resources.list[i];
                items[i] = new ResourceCategoryItem
                {
                    Category = (ResourceType)(int)resource[CategoryKey].i,
                    Count = (int)resource[CountKey].i
                };
            }
            return items;
        }

        /// <summary>
        /// Same shape and rules as GetResources, with BallCategory as the enum.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static BallCategoryItem[] GetBalls(this JSONObject baseData)
        {
            JSONObject balls = baseData["Balls"];
            if (balls.IsNull)
            {
                return new BallCategoryItem[0];
            }
            BallCategoryItem[] items = new BallCategoryItem[balls.Count];
            for (int i = 0; i < balls.Count; i++)
            {
                JSONObject ball = balls.list[i];
                items[i] = new BallCategoryItem
                {
                    Category = (BallCategory)(int)ball[CategoryKey].i,
                    Count = (int)ball[CountKey].i
                };
            }
            return items;
        }

        /// <summary>
        /// Returns 0 when Energy is missing or JSON null; otherwise it reads the integer of the
        /// first entry inside the Energy section.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetEnergy(this JSONObject baseData)
        {
            JSONObject resources = baseData["Energy"];
            if (resources == null || resources.IsNull)
            {
                return 0;
            }
            return (int)resources[0].i;
        }

        /// <summary>
        /// Only a null lookup falls back to a default EnergySave; any present value, including JSON
        /// null, goes to the EnergySave constructor.
        /// </summary>
        public static EnergySave GetEnergySave(this JSONObject baseData)
        {
            if (baseData["Energy"] != null)
            {
                return new EnergySave(baseData["Energy"]);
            }
            return new EnergySave();
        }

        /// <summary>
        /// Same shape and rules as GetResources, with SpellCategory as the enum.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static SpellCategoryItem[] GetSpells(this JSONObject baseData)
        {
            JSONObject spells = baseData["Spells"];
            if (spells.IsNull)
            {
                return new SpellCategoryItem[0];
            }
            SpellCategoryItem[] items = new SpellCategoryItem[spells.Count];
            for (int i = 0; i < spells.Count; i++)
            {
                JSONObject spell = spells.list[i];
                items[i] = new SpellCategoryItem
                {
                    Category = (SpellCategory)(int)spell[CategoryKey].i,
                    Count = (int)spell[CountKey].i
                };
            }
            return items;
        }

        /// <summary>
        /// Each entry's LevelId is narrowed to int, and its Rewards array is parsed by GetRewards.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static RewardToTake[] GetRewardsToTake(this JSONObject baseData)
        {
            JSONObject rewards = baseData["RewardsToTake"];
            if (rewards.IsNull)
            {
                return new RewardToTake[0];
            }
            RewardToTake[] items = new RewardToTake[rewards.Count];
            for (int i = 0; i < rewards.Count; i++)
            {
                var itemsJson = rewards.list[i];
                items[i] = new RewardToTake
                {
                    LevelId = (int)itemsJson[LevelIdKey].i,
                    Rewards = itemsJson[RewardsKey].GetRewards(),
                };
            }
            return items;
        }

        /// <summary>
        /// Expects the string-valued objects written by the RewardToTake ToJson; int.Parse throws
        /// FormatException if either string is not a decimal integer.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Reward[] GetRewards(this JSONObject data)
        {
            if (data.IsNull)
            {
                return new Reward[0];
            }

            Reward[] rewards = new Reward[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                var dataJson = data.list[i];
                rewards[i] = new Reward
                {
                    ResourceType = (ResourceType)int.Parse(dataJson[ResourceTypeKey].str),
                    Value = int.Parse(dataJson[ValueKey].str),
                };
            }

            return rewards;
        }

        /// <summary>
        /// Returns an empty array when the field is absent or not an array, so saves without it
        /// load with no cards marked as shown.
        /// </summary>
        public static string[] GetShowedInfoCards(this JSONObject baseData)
        {
            if (!baseData.HasField("ShowedInfoCards"))
            {
                return new string[0];
            }
            JSONObject jsonArray = baseData["ShowedInfoCards"];
            if (!jsonArray.IsArray)
            {
                return new string[0];
            }
            string[] result = new string[jsonArray.Count];
            for (int i = 0; i < jsonArray.Count; i++)
            {
                result[i] = jsonArray[i].str;
            }
            return result;
        }

        /// <summary>
        /// Same absent or non-array fallback as GetShowedInfoCards; each element is passed to the
        /// RepairConsumable constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static RepairConsumable[] GetRepairConsumables(this JSONObject baseData)
        {
            if (!baseData.HasField(RepairConsumablesField))
            {
                return new RepairConsumable[0];
            }
            JSONObject jsonArray = baseData[RepairConsumablesField];
            if (!jsonArray.IsArray)
            {
                return new RepairConsumable[0];
            }
            RepairConsumable[] result = new RepairConsumable[jsonArray.Count];
            for (int i = 0; i < jsonArray.Count; i++)
            {
                result[i] = new RepairConsumable(jsonArray[i]);
            }
            return result;
        }

        /// <summary>
        /// An absent key reads as false, here and in GetIsPayingUser.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool GetIsAppRated(this JSONObject baseData)
        {
            if (!baseData.HasField(IsAppRatedKey))
            {
                return false;
            }
            return baseData[IsAppRatedKey].b;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool GetIsPayingUser(this JSONObject baseData)
        {
            if (!baseData.HasField(IsPayingUserKey))
            {
                return false;
            }
            return baseData[IsPayingUserKey].b;
        }

        /// <summary>
        /// Reads two-digit hex bytes separated by one character each, so n characters hold (n + 1)
        /// / 3 bytes: "0A-1B" has 5 characters and gives 2 bytes from positions 0 and 3.
        /// Guid(byte[]) requires exactly 16 bytes, so only a 47-character string works, and a
        /// non-hex pair throws. That constructor reads its first three groups little-endian, so the
        /// GUID's text form can differ from the input byte order.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Guid GetGuid(this JSONObject data)
        {
            byte[] guidbytes = new byte[(data.str.Length + 1) / 3];
            for (int i = 0; i < (data.str.Length + 1) / 3; i += 1)
            {
                guidbytes[i] = Convert.ToByte(data.str.Substring(3 * i, 2), 16);
            }

            return new Guid(guidbytes);
        }
    }
}
#pragma warning restore 618
