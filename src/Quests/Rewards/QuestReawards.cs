/*
 * Reward types for quests. An abstract base stores the reward category and serializes it under
 * "Category". Four sealed subclasses (ball, coins, resource and spell) add a Value, and all except
 * coins add a Type; each applies itself to the Player when taken. RewardFromJson reads the
 * category first, creates the matching subclass, and then lets that subclass read its own fields.
 * RewardsFromEpisode stores the rewards of one episode as a list of lists and rebuilds them
 * through that factory.
 */
using System;
using System.Collections.Generic;
using Welvalin.Balls.Enums;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;

namespace Welvalin.Quests.Rewards
{
    public abstract class QuestRewardBase
    {
        private const string CategoryKey = "Category";

        /// <summary>
        /// Each subclass constructor sets this value, and FromJson overwrites it from the stored
        /// integer.
        /// </summary>
        public RewardCategory Category;

        public abstract void TakeReward();

        protected QuestRewardBase()
        {
        }

        /// <summary>
        /// Subclasses call this first and then append their own fields, so every serialized reward
        /// carries the Category that RewardFromJson switches on.
        /// </summary>
        public virtual JSONObject ToJson()
        {
            JSONObject result = new JSONObject();
            result.AddField( CategoryKey, (int) Category );
            return result;
        }

        public virtual void FromJson( JSONObject @object )
        {
            Category = (RewardCategory) (int) @object[ CategoryKey ].i;
        }

        /// <summary>
        /// Example: a stored category of Coins creates a CoinsQuestReward, whose FromJson reads
        /// Category and then Value. An unknown category throws ArgumentOutOfRangeException, so one
        /// bad entry stops RewardsFromEpisode.FromJson for the whole episode.
        /// </summary>
        public static QuestRewardBase RewardFromJson( JSONObject @object )
        {
            RewardCategory category = (RewardCategory) (int) @object[ CategoryKey ].i;
            QuestRewardBase result;
            switch( category ) {
                case RewardCategory.Coins:
                    result = new CoinsQuestReward();
                    break;
                case RewardCategory.Resource:
                    result = new ResourceQuestReward();
                    break;
                case RewardCategory.Ball:
                    result = new BallQuestReward();
                    break;
                case RewardCategory.Spell:
                    result = new SpellQuestsReward();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            result.FromJson( @object );
            return result;
        }

        /// <summary>
        /// Display helpers. Most subclasses use their Type enum name as the icon name, while coins
        /// use the fixed "Coins". The value string is Value as text.
        /// </summary>
        public abstract string GetIconName();
        public abstract string GetValueString();
        public abstract int GetValue();
    }

    public sealed class BallQuestReward : QuestRewardBase
    {
        public const string ValueKey = "Value";
        public const string TypeKey = "Type";

        public BallCategory Type;
        public int Value;

        public BallQuestReward()
        {
            Category = RewardCategory.Ball;
        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();
            result.AddField( ValueKey, Value );
            result.AddField( TypeKey, (int) Type );
            return result;
        }

        public override void FromJson( JSONObject @object )
        {
            base.FromJson( @object );
            Value = (int) @object[ ValueKey ].i;
            Type = (BallCategory) (int) @object[ TypeKey ].i;
        }

        public override void TakeReward()
        {
            // Adds to the player's ball count for this Type. Unlike ResourceQuestReward, no save
            // is started here.
            Player.Balls[ Type ] += Value;
        }

        public override string GetIconName()
        {
            return Type.ToString();
        }

        public override string GetValueString()
        {
            return Value.ToString();
        }

        public override int GetValue()
        {
            return Value;
        }
    }

    public sealed class CoinsQuestReward : QuestRewardBase
    {
        public const string ValueKey = "Value";

        public int Value;

        public CoinsQuestReward()
        {
            Category = RewardCategory.Coins;
        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();
            result.AddField( ValueKey, Value );
            return result;
        }

        public override void FromJson( JSONObject @object )
        {
            base.FromJson( @object );
            Value = (int) @object[ ValueKey ].i;
        }

        public override void TakeReward()
        {
            // Adds straight to the player's coins and does not save.
            Player.Coin += Value;
        }

        public override string GetIconName()
        {
            return "Coins";
        }

        public override string GetValueString()
        {
            return Value.ToString();
        }

        public override int GetValue()
        {
            return Value;
        }
    }

    public sealed class ResourceQuestReward : QuestRewardBase
    {
        public const string ValueKey = "Value";
        public const string TypeKey = "Type";

        public ResourceType Type;
        public int Value;

        public ResourceQuestReward()
        {
            Category = RewardCategory.Resource;
        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();
            result.AddField( ValueKey, Value );
            result.AddField( TypeKey, (int) Type );
            return result;
        }

        public override void FromJson( JSONObject @object )
        {
            base.FromJson( @object );
            Value = (int) @object[ ValueKey ].i;
            Type = (ResourceType) (int) @object[ TypeKey ].i;
        }

        public override void TakeReward()
        {
            // The resource reward is the only reward here that saves the player right after it is
            // granted.
            Player.AddResources(Type, Value, true);
            SaveManager.PlayerSaveController.Save();
        }

        public override string GetIconName()
        {
            return Type.ToString();
        }

        public override string GetValueString()
        {
            return Value.ToString();
        }

        public override int GetValue()
        {
            return Value;
        }
    }

    public sealed class SpellQuestsReward : QuestRewardBase
    {
        public const string ValueKey = "Value";
        public const string TypeKey = "Type";

        public SpellCategory Type;
        public int Value;

        public SpellQuestsReward()
        {
            Category = RewardCategory.Spell;
        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();
            result.AddField( ValueKey, Value );
            result.AddField( TypeKey, (int) Type );
            return result;
        }

        public override void FromJson( JSONObject @object )
        {
            base.FromJson( @object );
            Value = (int) @object[ ValueKey ].i;
            Type = (SpellCategory) (int) @object[ TypeKey ].i;
        }

        public override void TakeReward()
        {
            // Adds to the player's spell count for this Type without saving.
            Player.Spells[ Type ] += Value;
        }

        public override string GetIconName()
        {
            return Type.ToString();
        }

        public override string GetValueString()
        {
            return Value.ToString();
        }

        public override int GetValue()
        {
            return Value;
        }
    }

    /// <summary>
    /// The rewards of one episode, kept as an ordered list of reward groups.
    /// </summary>
    public sealed class RewardsFromEpisode
	{
		public int EpisodeId;
		private string EpisodeIdKey = "EpisodeId";
		private string RewardsKey = "Rewards";
		public List<List<QuestRewardBase>> Rewards = new List<List<QuestRewardBase>>();

		/// <summary>
		/// Each inner list becomes its own JSON array inside the outer array, so both the grouping
		/// and the order survive a round trip through FromJson.
		/// </summary>
		public JSONObject ToJson()
		{
			JSONObject res = new JSONObject();
			res.AddField( EpisodeIdKey, EpisodeId );
			JSONObject resultArr = new JSONObject( JSONObject.Type.ARRAY );
			Rewards.ForEach( list => {
				JSONObject array = new JSONObject( JSONObject.Type.ARRAY );
				list.ForEach( r => {
					array.Add(r.ToJson());
				} );
				resultArr.Add(array);
			} );
			res.AddField( RewardsKey, resultArr );
			return res;
		}

		/// <summary>
		/// Replaces Rewards completely instead of merging. Each entry is rebuilt through
		/// RewardFromJson, so its concrete subclass comes from its stored Category.
		/// </summary>
		public void FromJson( JSONObject @object )
		{
			EpisodeId = (int) @object[ EpisodeIdKey ].i;

			Rewards = new List<List<QuestRewardBase>>();
			JSONObject array = @object[RewardsKey];
			array.list.ForEach( j => {
                List<QuestRewardBase> l = new List<QuestRewardBase>();
                j.list.ForEach(r => {
                    l.Add(QuestRewardBase.RewardFromJson(r));
                });
                Rewards.Add(l);
            } );
		}

		public static RewardsFromEpisode RewardsForEpisodeFromJson( JSONObject @object )
		{
			RewardsFromEpisode res = new RewardsFromEpisode();
			res.FromJson( @object );
			return res;
		}
	}
}
