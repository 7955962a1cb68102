using System;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class EpisodeBlockerData : InteractionObjectBaseData
    {
    }

    [Serializable]
    public class LevelBlockerData : InteractionObjectBaseData
    {
    }

    [Serializable]
    public class DecorationObjectData : InteractionObjectBaseData
    {
    }
}
