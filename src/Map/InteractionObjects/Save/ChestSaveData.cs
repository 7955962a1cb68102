/*
 * Holds a chest's last-opened time and current reward id, built from the live chest or from JSON
 * and written back with the same two keys.
 */
using Welvalin.Map.InteractionObjects.Models;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class ChestSaveData
    {
        public int TimeLastOpened;
        public int CurrentRewardId;
        
        public ChestSaveData()
        {
            TimeLastOpened = 0;
            CurrentRewardId = 0;
        }
        
        public ChestSaveData(JSONObject jsonObject)
        {
            // A null object leaves both fields at their default 0, matching the parameterless
            // constructor.
            if(jsonObject == null) return;
            // JSON integers are read as long and narrowed to int.
            TimeLastOpened = (int)jsonObject["TimeLastOpened"].i;
            CurrentRewardId = (int)jsonObject["CurrentRewardId"].i;
        }

        public ChestSaveData(BaseChestObject chestObject) : this()
        {
            TimeLastOpened = chestObject.TimeLastOpened;
            CurrentRewardId = chestObject.CurrentRewardId;
        }


        public JSONObject ToJson()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("TimeLastOpened", TimeLastOpened);
            json.AddField("CurrentRewardId", CurrentRewardId);
            return json;
        }
    }
}
