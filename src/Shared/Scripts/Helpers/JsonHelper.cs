using UnityEngine;

namespace Welvalin.Shared.Scripts.Helpers
{
    public static class JsonHelper
    {
        public static JSONObject ToJson(Vector3 vector)
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("x", vector.x);
            json.AddField("y", vector.y);
            json.AddField("z", vector.z);
            return json;
        }

        public static JSONObject ToJson(Vector2 vector)
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("x", vector.x);
            json.AddField("y", vector.y);
            return json;
        }

        public static JSONObject ToJson(Color color)
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("r", color.r);
            json.AddField("g", color.g);
            json.AddField("b", color.b);
            json.AddField("a", color.a);
            return json;
        }

        public static JSONObject ToJson(int[] values)
        {
            var json = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var value in values)
            {
                json.Add(value);
            }

            return json;
        }
    }
}
