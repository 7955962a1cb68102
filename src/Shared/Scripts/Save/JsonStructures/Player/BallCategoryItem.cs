/*
 * Serializable pair of a ball category and how many balls of it.
 */
using Welvalin.Balls.Enums;
using System;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Player
{
    [Serializable]
    public class BallCategoryItem
    {
        public BallCategory Category;
        public int Count;
    }
}
