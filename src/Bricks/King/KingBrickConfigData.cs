/*
 * Tuning values for one king state: movement speed and idle and refresh delay ranges, fog and
 * brick recovery area ids and timings, and a weight range with a shrink offset for each random
 * skill. KingBrickConfig reads these values, and ToJson writes them out.
 */
using Welvalin.Shared.Scripts.Helpers;
using UnityEngine;

namespace Welvalin.Bricks.King
{
    [System.Serializable]
    public class KingBrickConfigData
    {
        public float MoveMinSpeed;
        public float MoveMaxSpeed;
        public float IdleMinDelay;
        public float IdleMaxDelay;
        
        public float MinRefreshTime;
        public float MaxRefreshTime;
        
        public int[] FogAreaIds;
        public int[] BrickRecoveryAreaIds;
        
        /// <summary>
        /// An [x, y] range on a random value in (0, 1]. A skill is chosen when the value falls
        /// inside its range.
        /// </summary>
        public Vector2 Jump;
        /// <summary>
        /// Amount taken off Jump.y each time a jump is chosen.
        /// </summary>
        public float JumpWeightOffset;
        
        public Vector2 AntibonusSkill;
        public float AntibonusOffset;
        
        public Vector2 SuperHitSkill;
        public float SuperHitOffset;
        
        /// <summary>
        /// Seconds after the state is accepted before fog may start. 0 turns fog off.
        /// </summary>
        public int FogFirstTime;
        public float FogDelay;
        
        /// <summary>
        /// Seconds after the state is accepted before brick recovery may start. 0 turns it off.
        /// </summary>
        public int BricksRecoveryFirstTime;
        public float BricksRecoveryDelay;

        /// <summary>
        /// Builds a JSON object with one field per member, under the member's own name. Arrays and
        /// vectors are converted through JsonHelper.
        /// </summary>
        public JSONObject ToJson()
        {
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
            obj.AddField("MoveMinSpeed", MoveMinSpeed);
            obj.AddField("MoveMaxSpeed", MoveMaxSpeed);
            obj.AddField("IdleMinDelay", IdleMinDelay);
            obj.AddField("IdleMaxDelay", IdleMaxDelay);
            
            obj.AddField("MinRefreshTime", MinRefreshTime);
            obj.AddField("MaxRefreshTime", MaxRefreshTime);
            
            obj.AddField("FogAreaIds", JsonHelper.ToJson(FogAreaIds));
            obj.AddField("BrickRecoveryAreaIds", JsonHelper.ToJson(BrickRecoveryAreaIds));
            obj.AddField("Jump", JsonHelper.ToJson(Jump));
            obj.AddField("JumpWeightOffset", JumpWeightOffset);
            obj.AddField("AntibonusSkill", JsonHelper.ToJson(AntibonusSkill));
            obj.AddField("AntibonusOffset", AntibonusOffset);
            obj.AddField("SuperHitSkill", JsonHelper.ToJson(SuperHitSkill));
            obj.AddField("SuperHitOffset", SuperHitOffset);
            
            obj.AddField("FogFirstTime", FogFirstTime);
            obj.AddField("FogDelay", FogDelay);
            
            obj.AddField("BricksRecoveryFirstTime", BricksRecoveryFirstTime);
            obj.AddField("BricksRecoveryDelay", BricksRecoveryDelay);
            return obj;
        }
    }
}
