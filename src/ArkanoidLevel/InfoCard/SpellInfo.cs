/*
 * Info-card data for a spell category. GetName appends the enum value's ToString, so a member
 * named Heal gives "Spell_Heal".
 */
using System;
using Welvalin.Shared.Scripts.Enums;
using UnityEngine;

namespace Welvalin.ArkanoidLevel.InfoCard {
    
    [Serializable]
    public class SpellInfo : BaseInfo
    {
        [SerializeField] private SpellCategory _spellCategory;
        public SpellCategory SpellCategory => _spellCategory;
        
        public override string GetName()
        {
            return "Spell_" + _spellCategory;
        }
    }
}
