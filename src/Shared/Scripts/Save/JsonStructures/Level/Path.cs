/*
 * A serializable path of points with a visibility flag and a color, starting as shown, blue and
 * empty. ToJson writes the points in array order alongside the flag and color.
 */
using System;
using Welvalin.Shared.Scripts.Helpers;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Level
{
    [Serializable]
    public class Path
    {
        public bool IsShow = true;
        public Color Color = Color.blue;
        public Vector3[] Points = new Vector3[0];

        public JSONObject ToJson()
        {
            JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField("IsShow", IsShow);
            jsonObject.AddField("Color", JsonHelper.ToJson(Color));

            JSONObject pointsJson = new JSONObject(JSONObject.Type.ARRAY);

            for (int i = 0; i < Points.Length; i++)
            {
                pointsJson.Add(JsonHelper.ToJson(Points[i]));
            }

            jsonObject.AddField("Points", pointsJson);
            return jsonObject;
        }
    }
}
