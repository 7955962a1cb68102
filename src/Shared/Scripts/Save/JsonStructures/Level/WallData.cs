/*
 * Saved form of a protective wall, made of its category string, local position and one SectionData
 * per section GameObject. ToJson nests the section objects under "Sections", keeping the order of
 * wallConfig.Sections.
 */
using System;
using System.Linq;
using Welvalin.Bricks;
using Welvalin.Shared.Scripts.Helpers;
using Welvalin.Shared.Scripts.Save.Configs;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Level
{
    [Serializable]
    public class WallData
    {
        public string Category;
        public Vector3 Position;
        public SectionData[] Sections;

        public WallData(WallConfig wallConfig)
        {
            Category = ProtectiveWall.CategoryToString(wallConfig.ProtectiveWallCategory);
            Position =wallConfig.transform.localPosition;
            // Section order follows wallConfig.Sections, and ToJson writes them in that same
            // order.
            Sections = wallConfig.Sections.Select(go => new SectionData(go)).ToArray();
        }

        public JSONObject ToJson()
        {
            JSONObject sectionsJson = new JSONObject(JSONObject.Type.ARRAY);

            for (int i = 0; i < Sections.Length; i++)
            {
                sectionsJson.Add(Sections[i].ToJson());
            }

            JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField("Category", Category);
            jsonObject.AddField("Position", JsonHelper.ToJson(Position));
            jsonObject.AddField("Sections", sectionsJson);
            return jsonObject;
        }
    }
}
