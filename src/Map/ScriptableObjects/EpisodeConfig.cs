/*
 * A ScriptableObject asset holding an episode's brick, house and house animation prefab arrays and
 * its icon and cursor prefabs; CreateAssetMenu lets designers create instances from the Unity
 * Assets menu.
 */
using UnityEngine;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Map.Scripts.Views;

namespace Welvalin.Map.ScriptableObjects
{
    [CreateAssetMenu(fileName = "EpisodeConfig", menuName = "Map/EpisodeConfiguration", order = 1)]
    public class EpisodeConfig : ScriptableObject
    {
        public BrickLevelPrefab[] BrickLevelPrefabs;
        public HouseLevelPrefab[] HouseLevelPrefabs;
        public HouseAnimations[] HouseAnimationPrefabs;
        public RepairInfoIcon RepairInfoIcon;
        public GeneratedResourcesIcon GeneratedResourcesIcon;
        public MarketPlaceExchangeTimeIcon MarketPlaceExchangeTimeIcon;
        public LastPlayedLevelCursor LastPlayedLevelCursor;
    }
}
