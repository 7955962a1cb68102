using System.Collections.Generic;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Settings;

namespace Welvalin.Map.Houses.DataHelpers
{
    public static class LevelResourcesHelper
    {
        public static Dictionary<ResourceType, int> GetDropableResource(this LevelResources resources, int bricksCount)
        {
            var dropableResources = new Dictionary<ResourceType, int>();
            AddDropableResource(dropableResources, ResourceType.Elixir, resources.Elixir, bricksCount);
            AddDropableResource(dropableResources, ResourceType.Wood, resources.Wood, bricksCount);
            AddDropableResource(dropableResources, ResourceType.Crystal, resources.Crystal, bricksCount);
            return dropableResources;
        }

        private static void AddDropableResource(Dictionary<ResourceType, int> dropableResources, ResourceType type, int count, int bricksCount)
        {
            if (count > 0 && dropableResources.Count < bricksCount)
            {
                dropableResources.Add(type, count);
            }
        }
    }
}
