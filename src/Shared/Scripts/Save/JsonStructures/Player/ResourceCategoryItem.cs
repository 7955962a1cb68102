/*
 * Serializable pair of a resource type and the amount the player holds.
 */
using System;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Player
{
    #pragma warning disable 618
    [Serializable]
    public class ResourceCategoryItem
    {
        public ResourceType Category;
        public int Count;
    }
    #pragma warning restore 618
}
