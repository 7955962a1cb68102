/*
 * Energy recovery tuning: the storage maximum and the seconds per recovered unit.
 */
using System;

namespace Welvalin.Map.CookingSlots.Json
{
    [Serializable]
    public class EnergyRecoverySettings  
    {
        public int MaxAmount;
        public int CookingTime;
    }
}
