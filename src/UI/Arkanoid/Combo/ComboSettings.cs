/*
 * Holds the combo meter's data: an ordered array of levels, each giving a threshold, a gain per
 * hit, a decay rate and delay, and the actions run when the level is reached, plus a prefab for
 * each combo text type.
 */
using System;
using Welvalin.UI.Arkanoid.Combo.Actions;
using Welvalin.UI.Arkanoid.Combo.Enums;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Welvalin.UI.Arkanoid.Combo
{
    public class ComboSettings : ScriptableObject
    {
        public ComboLevel[] ComboLevels;
        public ComboText[] ComboTexts;
    }

    [Serializable]
    public class ComboText
    {
        public TextActionType Type;
        public GameObject Prefab;
    }
    
    [Serializable]
    public class ComboLevel
    {
        public float PointsToNextLevel;
        public float AddScore;
        public float DecreaseScorePerSecond;
        public float DecreaseDelay;

        public LightingSpellAction LightingSpellAction;
        public TextAction TextAction;
    }
}
