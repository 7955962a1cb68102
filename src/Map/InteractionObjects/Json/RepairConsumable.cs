using System;
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class RepairConsumable
    {
        public InteractionObjectConsumable Consumable;
        public int Count;

        public RepairConsumable()
        {
        }

        public RepairConsumable(JSONObject jsonObject)
        {
            Consumable = (InteractionObjectConsumable)(int)jsonObject["Consumable"].i;
            Count = (int)jsonObject["Count"].i;
        }

        public JSONObject ToJson()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("Consumable", (int)Consumable);
            json.AddField("Count", Count);
            return json;
        }
    }
}
