/*
 * Serializable cost values; IsInitialized is true once First, Repeat or Consumable is nonzero, so
 * all three at zero counts as unset.
 */
using System;
#pragma warning disable 618


namespace Welvalin.Map.Houses.Json
{
    [Serializable]
    public class EnergyCostSettings
    {
        public int First;
        public int Repeat;
        public int Consumable;

        public bool IsInitialized()
        {
            return First != 0 || Repeat != 0 || Consumable != 0;
        }
    }
}
#pragma warning restore 618
