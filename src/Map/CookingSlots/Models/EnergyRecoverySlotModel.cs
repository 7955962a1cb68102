/*
 * This model tracks one energy recovery cycle. The cycle's start is stored as a Unix timestamp in
 * Player.EnergySave.StartedAt, and zero means no cycle is running. StartCooking and FinishCooking
 * set or clear that timestamp and raise OnStartCooking or OnFinishCooking. Readiness compares the
 * elapsed seconds with Settings.CookingTime. Offline catch-up counts the whole cycles that have
 * elapsed, caps them by the free capacity, and advances the start time by the cycles used or
 * clears it once storage is full. StartedAt and the setters read and write Player.EnergySave, not
 * the CookingSlotSave passed to the constructor.
 */
using Welvalin.Map.CookingSlots.Save;
using Welvalin.Shared.Library;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.Map.CookingSlots.Models
{
    public class EnergyRecoverySlotModel
    {
        public Json.EnergyRecoverySettings Settings { get; private set; }
        public EnergySave CookingSlotSave { get; private set; }
        public QAction OnStartCooking = new QAction();
        public QAction OnFinishCooking = new QAction();


        public EnergyRecoverySlotModel(Json.EnergyRecoverySettings energyRecoverySettings, EnergySave cookingSlotsSave)
        {
            Settings = energyRecoverySettings;
            CookingSlotSave = cookingSlotsSave;
        }

        public int StartedAt
        {
            get { return Player.EnergySave.StartedAt; }
        }

        public bool IsCooking()
        {
            return StartedAt > 0;
        }
        
        public bool IsReady()
        {
            return IsCooking() && CurrentUnixTimestamp() - StartedAt >= Settings.CookingTime;
        }

        public void StartCooking()
        {
            Player.EnergySave.StartedAt = CurrentUnixTimestamp();
            OnStartCooking.Invoke();
        }

        public void FinishCooking()
        {
            Player.EnergySave.StartedAt = 0;
            OnFinishCooking.Invoke();
        }

        public void UpdateStartedAtTime(int value)
        {
            Player.EnergySave.StartedAt = value;
        }
        
        public int CalculateCookedBallsSinceLastVisit()
        {
            // Counts nothing while the current cycle is still incomplete, even when the elapsed
            // time is large.
            if (!IsCooking() || SecondsToFinishCooking() > 0)
            {
                return 0;
            }
            // Guards the division below against a zero CookingTime.
            if (Settings.CookingTime == 0)
            {
                return 0;
            }

            // Integer division floors the result. For example, StartedAt 1000, now 1250 and
            // CookingTime 100 give 2 cycles.
            return (CurrentUnixTimestamp() - StartedAt) / Settings.CookingTime;
        }

        public int SecondsToFinishCooking()
        {
            var time = StartedAt + Settings.CookingTime - CurrentUnixTimestamp();
            // The clamp keeps the result within 0..CookingTime. A finished or idle cycle gives 0.
            return UnityEngine.Mathf.Clamp(time, 0, Settings.CookingTime);
        }

        public bool EnougnPlaceForCooking(int currentAmount)
        {
            return Settings.MaxAmount > currentAmount;
        }


        public int GetCurrentBallCount()
        {
            return Player.GetBallCount(Balls.Enums.BallCategory.Simple);
        }
        
        public void SetMaximumCount()
        {
            Player.EnergySave.Count = Settings.MaxAmount;
            FinishCooking();
        }

        public void ResetCount()
        {
            Player.EnergySave.Count = 0;
            StartCooking();
        }

        public int CalculateOfflineGeneratedEnergy(int currentBallsCount)
        {
            var cookedCount = CalculateCookedBallsSinceLastVisit();

            if (cookedCount == 0 || currentBallsCount >= Settings.MaxAmount)
            {
                return 0;
            }
            
            // For example, with current 3, max 5 and 4 cooked, the clamp gives 2. The start then
            // moves to StartedAt + 200, and because 2 + 3 reaches 5 it is cleared to 0.
            cookedCount = UnityEngine.Mathf.Clamp(cookedCount, 0, Settings.MaxAmount - currentBallsCount);
            var startTime = StartedAt + cookedCount * Settings.CookingTime;


            if (cookedCount + currentBallsCount >= Settings.MaxAmount)
            {
                startTime = 0;
            }
            
            Player.EnergySave.StartedAt = startTime;
            return cookedCount;
        }

        public int SecondsToFullStorage(int currentBallsCount)
        {
            // The time left in the current cycle plus full cycles for every missing unit after it.
            // For example, max 5, current 2, 40 s left and CookingTime 100 give 40 + 100*2 = 240.
            return SecondsToFinishCooking() + (Settings.CookingTime *
                                               (Settings.MaxAmount - currentBallsCount - 1));
        }
    }
}
