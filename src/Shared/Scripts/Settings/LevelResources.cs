using System;

namespace Welvalin.Shared.Scripts.Settings
{
    [Serializable]
    public class LevelResources
    {
        public int Elixir;
        public int Wood;
        public int Crystal;
        public int Coin;

        public bool IsInitialized()
        {
            return Elixir > 0 || Wood > 0 || Crystal > 0 || Coin > 0;
        }
    }
}
