/*
 * Serializable group of ground-plane regions, plus a show flag and a color, that skills pick by
 * area index. ToJson writes it as a JSON object and nests each Region's own ToJson output in a
 * "Regions" array.
 */
using System;
using UnityEngine;

namespace Welvalin.Bricks.BrickSkills
{
    [Serializable]
    public struct Area
    {
        public bool    IsShow;
        public Color   Color;
        public Region[] Regions;
        
        public JSONObject ToJson()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("IsShow", IsShow);
            json.AddField("Color", Shared.Scripts.Helpers.JsonHelper.ToJson(Color));
            var regionss = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var region in Regions)
            {
                regionss.Add(region.ToJson());
            }
            json.AddField("Regions", regionss );
            return json;
        }
    }
}
