/*
 * Hands out sprites looked up by key from inspector-filled arrays, one array per kind of key:
 * resource type, quest sprite name, house episode and level, reward type, spell category, ball
 * category, consumable, plain name and chest type. Each lookup scans its array linearly and takes
 * the first match, so with duplicate keys the earliest entry wins. Lookups differ on a miss: those
 * using First throw InvalidOperationException, the quest and reward lookups fall back to their
 * array's first sprite, and the consumable lookup returns null.
 */
namespace Welvalin.Shared.Scripts.Managers
{
    using System;
    using System.Linq;
    using Balls.Enums;
    using Map.InteractionObjects.Enums;
    using Quests;
    using Quests.Enums;
    using UI.Shop.Enums;
    using UnityEngine;
    using Utils;

    public class SpriteManager : MonoSingleton<SpriteManager>
    {
        [Serializable]
        private class QuestSprite
        {
            public Sprite Sprite;
            public string SpriteName = string.Empty;
        }

        [Serializable]
        private class RewardSprite
        {
            public QuestRewardType RewardType;
            public Sprite Sprite;
        }

        [Serializable]
        private class ResourcesTypeSprite
        {
            public Sprite Sprite;
            public Enums.ResourceType ResourceType = Enums.ResourceType.None;
        }

        [Serializable]
        private class SpellSprite
        {
            public Sprite Sprite;
            public Enums.SpellCategory SpellCategory = Enums.SpellCategory.None;
        }

        [Serializable]
        private class BallCategorySprite
        {
            public Sprite Sprite;
            public Balls.Enums.BallCategory BallCategory = Balls.Enums.BallCategory.None;
        }

        [Serializable]
        private class ConsumableSprite
        {
            public InteractionObjectConsumable Consumable;
            public Sprite Sprite;
        }

        [Serializable]
        private class ConsumableOutlinedSprite
        {
            public InteractionObjectConsumable Consumable;
            public Sprite Sprite;
        }

        [Serializable]
        private class NamedSprite
        {
            public Sprite Sprite;
            public string Name = string.Empty;
        }

        [Serializable]
        private class HouseSprite
        {
            public int EpisodeId;
            public int HouseLevel;
            public Sprite Sprite;
        }

        [Serializable]
        private class ChestSprite
        {
            public Sprite SmallSprite;
            public Sprite BigSprite;
            public ChestType Type = ChestType.None;
        }

        /// <summary>
        /// Matched by SpriteName against the quest's sprite name; element 0 doubles as the
        /// fallback, so an empty array makes every quest lookup throw.
        /// </summary>
        [SerializeField]
        private QuestSprite[] _questSprites;

        /// <summary>
        /// Element 0 is the fallback icon for reward types that have no entry.
        /// </summary>
        [SerializeField]
        private RewardSprite[] _rewardSprites;

        [SerializeField]
        private ResourcesTypeSprite[] _resourceTypeSprites;

        [SerializeField]
        private SpellSprite[] _spellSprites;

        [SerializeField]
        private ConsumableSprite[] _consumableSprites;

        [SerializeField]
        private ConsumableOutlinedSprite[] _consumableOutlinedSprites;

        [SerializeField]
        private HouseSprite[] _houseSprites;

        [SerializeField]
        private NamedSprite[] _namedSprites;

        /// <summary>
        /// Card art per ball category, read by LoadSprite(BallCategory); _ballSprites below holds
        /// the ball art read by LoadBallSprite.
        /// </summary>
        [SerializeField]
        private BallCategorySprite[] _ballCardSprites;

        [SerializeField]
        private BallCategorySprite[] _ballSprites;

        [SerializeField]
        private ChestSprite[] _chestSprites;

        public Sprite LoadSprite(Enums.ResourceType type)
        {
            // First throws InvalidOperationException when no entry has this type, including when
            // the array is empty.
            return _resourceTypeSprites.First(s => s.ResourceType == type).Sprite;
        }

        public Sprite LoadSprite(Quest quest)
        {
            QuestSprite questSprite = _questSprites.FirstOrDefault(i => i.SpriteName == quest.GetQuestSpriteName());
            // On a miss the first quest sprite is returned instead of null.
            return questSprite == null ? _questSprites.First().Sprite : questSprite.Sprite;
        }

        public Sprite LoadSprite(int episodeId, int houseLevel)
        {
            // Both fields must match: episode 2 with house level 3 needs an entry with EpisodeId 2
            // and HouseLevel 3, otherwise First throws.
            return _houseSprites.First(h => h.EpisodeId == episodeId && h.HouseLevel == houseLevel).Sprite;
        }

        public Sprite LoadSprite(QuestRewardType questRewardType)
        {
            RewardSprite reward = _rewardSprites.FirstOrDefault(s => s.RewardType == questRewardType);
            if (reward != null)
            {
                return reward.Sprite;
            }

            Debug.LogWarningFormat("Can not find icon for {0}", questRewardType);
            // After the warning the first entry's sprite is used, which throws only if the array
            // is empty.
            return _rewardSprites.First().Sprite;
        }

        public Sprite LoadSprite(Enums.SpellCategory spellCategory)
        {
            return _spellSprites.First(s => s.SpellCategory == spellCategory).Sprite;
        }

        public Sprite LoadBallSprite(BallCategory ballCategory)
        {
            return _ballSprites.First(s => s.BallCategory == ballCategory).Sprite;
        }

        public Sprite LoadSprite(BallCategory ballCategory)
        {
            return _ballCardSprites.First(s => s.BallCategory == ballCategory).Sprite;
        }

        public Sprite LoadSprite(InteractionObjectConsumable consumable, bool withOutline = false)
        {
            // The flag picks which array is searched; in both arrays a missing consumable yields
            // null rather than an exception.
            if (withOutline)
            {
                var sprite = _consumableOutlinedSprites.FirstOrDefault(s => s.Consumable == consumable);
                return sprite == null ? null : sprite.Sprite;
            }

            var regularSprite = _consumableSprites.FirstOrDefault(s => s.Consumable == consumable);
            return regularSprite == null ? null : regularSprite.Sprite;
        }

        public Sprite LoadSprite(string spriteName)
        {
            // String == is an exact, case-sensitive ordinal comparison, so "Coin" and "coin" are
            // different keys.
            return _namedSprites.First(s => s.Name == spriteName).Sprite;
        }

        public Sprite LoadSprite(ChestType chestType, bool loadSmallSprite)
        {
            // Only one branch runs, so the array is scanned once; both sizes come from the same
            // first entry matching chestType.
            return loadSmallSprite ? _chestSprites.First(s => s.Type == chestType).SmallSprite : _chestSprites.First(s => s.Type == chestType).BigSprite;
        }
    }
}
