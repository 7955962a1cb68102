/*
 * Saves a level object's tag, local position, rotation and type-specific settings. The constructor
 * copies every bomb, wagon and cannon value whatever the tag. ToJson writes only the group that
 * matches Tag, so values for other types are held in memory but never saved.
 */
using System;
using Welvalin.Bricks.LevelObjects;
using Welvalin.Shared.Scripts.Helpers;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Level
{
    [Serializable]
    public class LevelObjectData
    {
        public string Tag;
        public Vector3 Position;
        public Vector3 Rotation;
        public float BombDelay;
        public float BombRadius;
        public int BombDamage;
        public float WagonDistance;
        public float WagonMoveTime;
        public float CannonCoreSpeed;
        public int CannonCoreDamage;

        public LevelObjectData(LevelObjectConfig levelObjectConfig)
        {
            Tag = levelObjectConfig.gameObject.tag;
            Position = levelObjectConfig.transform.localPosition;
            // Unity reports local Euler angles in the 0 to 360 range, so an inspector value of -90
            // is saved as 270.
            Rotation = levelObjectConfig.transform.localEulerAngles;
            BombDelay = levelObjectConfig.BombDelay;
            BombRadius = levelObjectConfig.BombRadius;
            BombDamage = levelObjectConfig.BombDamage;
            WagonDistance = levelObjectConfig.WagonDistance;
            WagonMoveTime = levelObjectConfig.WagonMoveTime;
            CannonCoreSpeed = levelObjectConfig.CannonCoreSpeed;
            CannonCoreDamage = levelObjectConfig.CannonCoreDamage;
        }

        /// <summary>
        /// The three tag checks compare against different strings, so at most one extra group is
        /// written; an unlisted tag gives only Tag, Position and Rotation.
        /// </summary>
        public JSONObject ToJson()
        {
            JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField("Tag", Tag);
            jsonObject.AddField("Position", JsonHelper.ToJson(Position));
            jsonObject.AddField("Rotation", JsonHelper.ToJson(Rotation));

            if (Tag == "BombBrick")
            {
                jsonObject.AddField("BombDelay", BombDelay);
                jsonObject.AddField("BombRadius", BombRadius);
                jsonObject.AddField("BombDamage", BombDamage);
            }

            if (Tag == "WagonBrick")
            {
                jsonObject.AddField("WagonDistance", WagonDistance);
                jsonObject.AddField("WagonMoveTime", WagonMoveTime);
            }

            if (Tag == "CannonBrick")
            {
                jsonObject.AddField("CannonCoreSpeed", CannonCoreSpeed);
                jsonObject.AddField("CannonCoreDamage", CannonCoreDamage);
            }

            return jsonObject;
        }
    }
}
