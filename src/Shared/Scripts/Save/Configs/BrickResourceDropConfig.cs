/*
 * Resource type and amount a brick drops, passed to resource spawning.
 */
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Shared.Scripts.Save.Configs
{
    public class BrickResourceDropConfig
    {
        public ResourceType Type;
        public int Count;
    }
}
