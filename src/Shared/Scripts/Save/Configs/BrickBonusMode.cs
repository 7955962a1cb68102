/*
 * Pairs a bonus mode with a selection weight; ToJson writes the mode as its integer value
 * alongside the weight.
 */
using System;
using Welvalin.Enums;
using Welvalin.Shared.Utils;

namespace Welvalin.Shared.Scripts.Save.Configs
{
    [Serializable]
    public class BrickBonusMode
    {
        public BonusMode BonusMode;
        public int Weight;

        public JSONObject ToJson()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("BonusMode", (int)BonusMode);
            json.AddField("Weight", Weight);
            return json;
        }
    }
}
