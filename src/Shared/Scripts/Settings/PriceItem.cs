using System;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Shared.Scripts.Settings
{
    [Serializable]
    public class PriceItem
    {
        public ResourceType Resource;
        public int Count;
    }
}
