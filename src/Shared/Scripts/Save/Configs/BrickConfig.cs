/*
 * Per-brick settings, filled from saved BrickData by Populate and read at play time. Populate
 * copies health, healing, movement, armour and shield values, derives the drop flags, overlays
 * saved bonus weights onto the built-in table by mode, and recolors every ColoredSkin under the
 * brick. SelectRandomBonusMode then draws from that table with chances proportional to the
 * weights.
 */
using System;
using System.Linq;
using Welvalin.Bricks;
using Welvalin.Bricks.Enums;
using Welvalin.Enums;
using Welvalin.Shared.Scripts.Save.Base;
using Welvalin.Shared.Scripts.Save.JsonStructures.Level;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Configs
{
    [Serializable]
    [ExecuteInEditMode]
    public class BrickConfig : BaseSaveableObject
    {
        /// <summary>
        /// Default table with every mode at weight 0; Populate only overwrites weights, so the set
        /// and order of modes stay as listed here.
        /// </summary>
        public BrickBonusMode[] BonusModes =
        {
            new BrickBonusMode {BonusMode = BonusMode.BigBall, Weight = 0},
            new BrickBonusMode {BonusMode = BonusMode.SlowBall, Weight = 0},
            new BrickBonusMode {BonusMode = BonusMode.ExtraBalls, Weight = 0},
            new BrickBonusMode {BonusMode = BonusMode.StickyPaddle, Weight = 0},
            new BrickBonusMode {BonusMode = BonusMode.ShootingPaddle, Weight = 0},
            new BrickBonusMode {BonusMode = BonusMode.SmallBall, Weight = 0},
            new BrickBonusMode {BonusMode = BonusMode.QuickBall, Weight = 0},
            new BrickBonusMode {BonusMode = BonusMode.FallingPaddle, Weight = 0},
        };

        public BrickResourceDropConfig BrickResourceDropConfig;
        public bool IsHiddenBrick;
        public int Health;
        public ProtectiveWallCategory ProtectiveWallCategory;
        public bool CanDropBonus;
        public bool CanDropResource;
        public BrickColorName BrickColor;
        public float HealDelay;
        public int HealAmount;
        public float HealRadius;
        public float MoveTime;
        public float MoveSpeed;
        [SerializeField] private Path _path;
        public float ArmorShieldRadius;
        public int ArmorValue;
        public ShieldOrientation ShieldOrientation;

        private ColoredSkin[] _coloredSkins;
        private BrickColorName _oldColor;

        private const string ChangeColorSoundEffect = "event:/Bricks/brick_appear";

        public Path Path
        {
            get => _path;
            set => _path = value;
        }

        public virtual void Populate(BrickData data)
        {
            Health = data.Health;
            ProtectiveWallCategory = ProtectiveWall.StringToCategory(data.ProtectiveWallCategory);
            BrickColor = data.BrickColor;
            // A brick can drop if the saved flag is set or its saved chance is above 0.
            CanDropBonus = data.CanDropBonus || data.BonusDropChance > 0;
            CanDropResource = data.CanDropResource || data.ResourceDropChance > 0;
            // Weights are overwritten only for modes present in both arrays and only when bonuses
            // are enabled; other modes keep their current weight. A mode repeated in data ends
            // with its last weight.
            if (data.BonusModes != null && CanDropBonus)
            {
                for (var i = 0; i < data.BonusModes.Length; i++)
                {
                    for (var j = 0; j < BonusModes.Length; j++)
                    {
                        if (data.BonusModes[i].BonusMode == BonusModes[j].BonusMode)
                        {
                            BonusModes[j].Weight = data.BonusModes[i].Weight;
                        }
                    }
                }
            }
            HealDelay = data.HealDelay;
            HealAmount = data.HealAmount;
            HealRadius = data.HealRadius;
            MoveTime = data.MoveTime;
            MoveSpeed = data.MoveSpeed;
            Path = data.Path;
            ArmorShieldRadius = data.ArmorShieldRadius;
            ArmorValue = data.ArmorValue;
            ShieldOrientation = data.ShieldOrientation;

            UpdateMaterialsColor();
        }

        public BonusMode SelectRandomBonusMode(Brick brick)
        {
            if (BonusModes.Length == 0)
                return BonusMode.BigBall;

            // The int Range excludes the top bound. E.g. with SlowBall 2, ExtraBalls 3 and the
            // rest 0, the total is 5; a roll of 3 fails BigBall (3 < 0) and stays 3, fails
            // SlowBall (3 < 2) and drops to 1, then returns ExtraBalls since 1 < 3.
            var randomNumber = UnityEngine.Random.Range(0, GetTotalBonusWeights());

            foreach (var mode in BonusModes)
            {
                if (randomNumber < mode.Weight)
                    return mode.BonusMode;
                randomNumber -= mode.Weight;
            }

            // Reached when every weight is 0: the roll is then 0 and no 0 < 0 test passes.
            return BonusMode.BigBall;
        }

        /// <summary>
        /// Looked up once, inactive children included; skins added after the first lookup are not
        /// recolored.
        /// </summary>
        private ColoredSkin[] ColoredSkins => 
            _coloredSkins ?? (_coloredSkins = GetComponentsInChildren<ColoredSkin>(true));

        private void UpdateMaterialsColor()
        {
            foreach (var coloredSkin in ColoredSkins)
            {
                coloredSkin.SetColor(BrickColor);
            }

            _oldColor = BrickColor;
        }

        private int GetTotalBonusWeights()
        {
            return BonusModes.Sum(mode => mode.Weight);
        }

        public void ChangeColor(BrickColorName color)
        {
            BrickColor = color;
            UpdateMaterialsColor();
            // Unlike Populate, a color change at play time also plays the appear sound through
            // FMOD.
            FMODUnity.RuntimeManager.PlayOneShot(ChangeColorSoundEffect);
        }
    }
}
