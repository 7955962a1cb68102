/*
 * Rectangle centered at Position. As GetBricksForRegion reads it, Size.x and Size.y are
 * half-widths along world x and z. ToJson stores both vectors through JsonHelper.
 */
using System;
using Welvalin.Shared.Scripts.Helpers;
using UnityEngine;

namespace Welvalin.Bricks.BrickSkills
{
    [Serializable]
    public struct Region
    {
        public Vector3 Position;
        public Vector2 Size;

        public JSONObject ToJson()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("Position", JsonHelper.ToJson(Position));
            json.AddField("Size", JsonHelper.ToJson(Size));
            return json;
        }
    }
}
