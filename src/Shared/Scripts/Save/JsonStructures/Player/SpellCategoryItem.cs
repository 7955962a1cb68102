/*
 * Serializable pair of a spell category and its held count.
 */
using System;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Player
{
    [Serializable]
    public class SpellCategoryItem
    {
        public SpellCategory Category;
        public int Count;
    }
}
