/*
 * Snapshot of one brick's editor configuration, stored in level saves. The constructor copies the
 * common fields from a BrickConfig, then copies extra fields chosen by the game object's tag.
 * ToJson writes the common fields and switches on the same tag to decide which extra fields to
 * emit. Fields for other tags keep their defaults and are never written. The tag checks in both
 * methods must therefore stay aligned. For example, Path is set only for "SimpletonBrickUnit4",
 * and only that case in ToJson dereferences it.
 */
using System;
using Welvalin.Bricks;
using Welvalin.Bricks.BrickSkills;
using Welvalin.Bricks.Enums;
using Welvalin.Bricks.King;
using Welvalin.Shared.Scripts.Helpers;
using Welvalin.Shared.Scripts.Save.Configs;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Level
{
    [Serializable]
    public class BrickData
    {
        public string Tag;
        public bool IsHiddenBrick;
        public Vector3 Position;
        public int Health;
        public bool CanDropBonus;
        public bool CanDropResource;
        public int BonusDropChance;
        public int ResourceDropChance;
        public BrickBonusMode[] BonusModes;
        public string ProtectiveWallCategory;
        public BrickColorName BrickColor;
        public float HealDelay;
        public int HealAmount;
        public float HealRadius;
        public float MoveTime;
        public float MoveSpeed;
        public Path Path;
        public float ArmorShieldRadius;
        public int ArmorValue;
        public KingState[] KingStates;
        public Vector3 LeftPosition;
        public Vector3 RightPosition;
        public KingJumpBehaviour.Path[] Paths;
        public Area[] Areas;
        public ShieldOrientation ShieldOrientation;

        public BrickData(BrickConfig brickConfig)
        {
            Health = brickConfig.Health;
            // The wall category enum is stored as its string form from
            // ProtectiveWall.CategoryToString.
            ProtectiveWallCategory = ProtectiveWall.CategoryToString(brickConfig.ProtectiveWallCategory);
            Tag = brickConfig.gameObject.tag;
            // The position is local, relative to the brick's parent transform.
            Position = brickConfig.transform.localPosition;
            IsHiddenBrick = brickConfig.IsHiddenBrick;
            BrickColor = brickConfig.BrickColor;
            CanDropBonus = brickConfig.CanDropBonus;
            CanDropResource = brickConfig.CanDropResource;
            // Bonus modes are kept only for bricks that can drop a bonus; any other brick gets an
            // empty array.
            BonusModes = CanDropBonus ? brickConfig.BonusModes : new BrickBonusMode[0];

            if (brickConfig.CompareTag("SimpletonBrickUnit4"))
            {
                MoveTime = brickConfig.MoveTime;
                MoveSpeed = brickConfig.MoveSpeed;
                Path = brickConfig.Path;
            }
            else
            {
                // Non-moving bricks have their movement values cleared, and ToJson never writes
                // them.
                MoveTime = 0;
                MoveSpeed = 0;
                Path = null;
            }

            if (brickConfig.CompareTag("ShieldBrick"))
                ShieldOrientation = brickConfig.ShieldOrientation;
            // King data comes from the KingBrick component and its jump and fog behaviours, so a
            // brick with this tag must carry that component.
            if (brickConfig.CompareTag("KingBrick"))
            {
                var kingBrick = brickConfig.GetComponent<KingBrick>();
                KingStates = kingBrick.Config.KingStates;
                LeftPosition = kingBrick.LeftPosition;
                RightPosition = kingBrick.RightPosition;
                Paths = kingBrick.KingJumpBehaviour.Paths;
                Areas = kingBrick.FogSkill.Areas;
            }

            if (brickConfig.CompareTag("SimpletonBrickUnit2"))
            {
                HealDelay = brickConfig.HealDelay;
                HealAmount = brickConfig.HealAmount;
                HealRadius = brickConfig.HealRadius;
            }

            if (brickConfig.CompareTag("SimpletonBrickUnit5"))
            {
                ArmorShieldRadius = brickConfig.ArmorShieldRadius;
                ArmorValue = brickConfig.ArmorValue;
            }
        }

        /// <summary>
        /// Builds a JSON object with the common keys first, then the keys for the brick's tag.
        /// </summary>
        public JSONObject ToJson()
        {
            JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField("Tag", Tag);
            jsonObject.AddField("IsHiddenBrick", IsHiddenBrick);
            jsonObject.AddField("Position", JsonHelper.ToJson(Position));
            jsonObject.AddField("Health", Health);
            jsonObject.AddField("CanDropBonus", CanDropBonus);
            jsonObject.AddField("CanDropResource", CanDropResource);

            // The BonusModes key appears only when CanDropBonus is true, and modes with a weight
            // of 0 or less are dropped; weights 3, 0, 5 write two entries.
            if (CanDropBonus)
            {
                var modesJson = new JSONObject(JSONObject.Type.ARRAY);
                for (int i = 0; i < BonusModes.Length; i++)
                {
                    if (BonusModes[i].Weight > 0)
                        modesJson.Add(BonusModes[i].ToJson());
                }

                jsonObject.AddField("BonusModes", modesJson);
            }

            jsonObject.AddField("ProtectiveWallCategory", ProtectiveWallCategory);
            // Enums are written as ints, so renumbering BrickColorName changes how saved levels
            // read back.
            jsonObject.AddField("BrickColor", (int) BrickColor);
        
            // An exact string match on Tag; any tag not listed here writes only the common fields.
            switch (Tag)
            {
                case "SimpletonBrickUnit2":
                    jsonObject.AddField("HealDelay", HealDelay);
                    jsonObject.AddField("HealAmount", HealAmount);
                    jsonObject.AddField("HealRadius", HealRadius);
                    break;
                case "SimpletonBrickUnit4":
                    jsonObject.AddField("MoveTime", MoveTime);
                    jsonObject.AddField("MoveSpeed", MoveSpeed);
                    jsonObject.AddField("Path", Path.ToJson());
                    break;
                case "SimpletonBrickUnit5":
                    jsonObject.AddField("ArmorShieldRadius", ArmorShieldRadius);
                    jsonObject.AddField("ArmorValue", ArmorValue);
                    break;
                // The KingStates, Paths and Areas arrays are set only for KingBrick in the
                // constructor, which is why they are read only here.
                case "KingBrick":
                    JSONObject kingStates = new JSONObject(JSONObject.Type.ARRAY);
                    for (int i = 0; i < KingStates.Length; i++)
                        kingStates.Add(KingStates[i].ToJson());

                    JSONObject kingPaths = new JSONObject(JSONObject.Type.ARRAY);
                    for (int i = 0; i < Paths.Length; i++)
                        kingPaths.Add(Paths[i].ToJson());

                    JSONObject kingAreas = new JSONObject(JSONObject.Type.ARRAY);
                    for (int i = 0; i < Areas.Length; i++)
                        kingAreas.Add(Areas[i].ToJson());

                    jsonObject.AddField("KingStates", kingStates);
                    jsonObject.AddField("LeftPosition", JsonHelper.ToJson(LeftPosition));
                    jsonObject.AddField("RightPosition", JsonHelper.ToJson(RightPosition));
                    jsonObject.AddField("Paths", kingPaths);
                    jsonObject.AddField("Areas", kingAreas);
                    break;
                case "ShieldBrick":
                    // The orientation is written as its int value, like BrickColor.
                    jsonObject.AddField("ShieldOrientation", (int) ShieldOrientation);
                    break;
            }

            return jsonObject;
        }
    }
}
