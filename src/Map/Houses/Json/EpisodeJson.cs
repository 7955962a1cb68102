/*
 * Serializable data containers with no behaviour. EpisodeData wraps EpisodeHouseSettings, which
 * holds HouseLevelSettings entries, and HouseData carries one house's ids, level settings, boss
 * and blocker data, and energy cost.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Shared.Scripts.Settings;

namespace Welvalin.Map.Houses.Json
{
   [System.Serializable]
   public class EpisodeData
   {
      public EpisodeHouseSettings HouseSettings;
   }

   [System.Serializable]
   public class EpisodeHouseSettings
   {
      public HouseLevelSettings[] Levels;
   }


   [System.Serializable]
   public class HouseData
   {
      public int Id;
      public int EpisodeId;
      /// <summary>
      /// Uses the same HouseLevelSettings type as EpisodeHouseSettings.Levels, so a change to that
      /// type affects both.
      /// </summary>
      public HouseLevelSettings[] Levels;
      public bool HasBoss;
      public InteractionObjectAlias BlockerAlias;
      public int FreeWall;
      public EnergyCostSettings EnergyCost;
   }

   [System.Serializable]
   public class HouseLevelSettings
   {
      public int[] Stars;
      public LevelResources Resources;
      public float[] ResourceRates;
      public PriceItem[] UpgradePrice;
      public int BallsCount;
   }
}
