/*
 * One wall section's tag and local position, captured from its GameObject and written as a small
 * JSON object.
 */
using System;
using Welvalin.Shared.Scripts.Helpers;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Level
{
    [Serializable]
    public class SectionData
    {
        public string Tag;
        public Vector3 Position;

        public SectionData(GameObject sectionObject)
        {
            Position = sectionObject.transform.localPosition;
            Tag = sectionObject.tag;
        }

        public JSONObject ToJson()
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField("Tag", Tag);
            jsonObject.AddField("Position", JsonHelper.ToJson(Position));
            return jsonObject;
        }
    }
}
