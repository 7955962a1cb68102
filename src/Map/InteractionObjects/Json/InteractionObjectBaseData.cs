using System;
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class InteractionObjectBaseData
    {
        public InteractionObjectAlias Alias;
        public InteractionObjectType BuildingType;
        public string NameLocalizationKey;
        public string DamagedDescriptionLocalizationKey;
        public RepairPrice RepairPrice;
    }
}
