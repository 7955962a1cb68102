/*
 * Shared base giving every per-object save record its alias.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.Map.InteractionObjects.Save
{
    [System.Serializable]
    public class InteractionObjectBaseSaveData
    {
        public InteractionObjectAlias Alias;
    }
}
