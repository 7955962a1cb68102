using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.Map.Houses.Save
{
    public class HouseSaveData
    {
        public int Id;
        public int Level;
        public int Points;
        public int TimesCompleted;
        public int TimesLost;
        public int LevelTimesCompleted;
        public InteractionObjectConsumable Consumable;

        public HouseSaveData(HouseModel house)
        {
            Id = house.Settings.Id;
            Level = house.Level;
            Points = house.Points;
            TimesCompleted = house.TimesCompleted;
            TimesLost = house.TimesLost;
            LevelTimesCompleted = house.LevelTimesCompleted;
            Consumable = house.Consumable;
        }

        public HouseSaveData(JSONObject jsonObject)
        {
            Id = (int)jsonObject["Id"].i;
            Level = (int)jsonObject["Level"].i;
            Points = (int)jsonObject["Points"].i;
            TimesCompleted = (int)jsonObject["TimesCompleted"].i;
            TimesLost = (int)jsonObject["TimesLost"].i;
            LevelTimesCompleted = (int)jsonObject["LevelTimesCompleted"].i;
            Consumable = (InteractionObjectConsumable)(int)jsonObject["Consumable"].i;
        }

        public JSONObject ToJson()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("Id", Id);
            json.AddField("Level", Level);
            json.AddField("Points", Points);
            json.AddField("TimesCompleted", TimesCompleted);
            json.AddField("TimesLost", TimesLost);
            json.AddField("LevelTimesCompleted", LevelTimesCompleted);
            json.AddField("Consumable", (int)Consumable);
            return json;
        }
    }
}
