/*
 * Holds the settings for one level object, filled from saved LevelObjectData by Populate, which
 * copies every field. One config type carries the bomb, wagon and cannon values, and each object
 * reads the ones it uses. ExecuteInEditMode makes it run in the editor as well.
 */
using Welvalin.Shared.Scripts.Save.Base;
using Welvalin.Shared.Scripts.Save.JsonStructures.Level;
using UnityEngine;

namespace Welvalin.Bricks.LevelObjects
{
    [ExecuteInEditMode]
    public class LevelObjectConfig : BaseSaveableObject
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

        public virtual void Populate(LevelObjectData data)
        {
            Tag = data.Tag;
            
            Position = data.Position;
            Rotation = data.Rotation;
            
            BombDelay = data.BombDelay;
            BombRadius = data.BombRadius;
            BombDamage = data.BombDamage;
            
            WagonDistance = data.WagonDistance;
            WagonMoveTime = data.WagonMoveTime;

            CannonCoreSpeed = data.CannonCoreSpeed;
            CannonCoreDamage = data.CannonCoreDamage;
        }
    }
}
