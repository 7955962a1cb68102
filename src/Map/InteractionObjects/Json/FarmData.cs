using System;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class FarmData : InteractionObjectBaseData
    {
        public ResourceType ResourceType;
        public float ResourcesPerMinute;
        public int Capacity;
        public int MaxResourcesCount;
    }
}
