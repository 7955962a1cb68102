/*
 * This class is a scene-persistent singleton that owns the single energy recovery model, built in
 * Awake from the saved energy and the map settings. When enabled, it credits energy that accrued
 * while the player was away. Each frame it starts a cycle when none is running and storage is
 * below the maximum. When a cycle completes, it adds one energy and clears the cycle, so a later
 * frame starts the next one if room remains.
 */
using Welvalin.Map.CookingSlots.Json;
using Welvalin.Map.CookingSlots.Models;
using Welvalin.Map.CookingSlots.Save;
using Welvalin.Shared.Utils;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;


namespace Welvalin.Map.CookingSlots.Singletones
{
    public class EnergyRecoveryManager : MonoSingleton<EnergyRecoveryManager>
    {
      private EnergyRecoverySlotModel _energyRecoverySlot;
      
      public EnergyRecoverySlotModel EnergyRecoverySlot { get { return _energyRecoverySlot;} }
        
        
      private void InitRecoverySlot()
      {
          EnergySave cookingSlotSave = SaveManager.PlayerSaveController.PlayerData.Energy;
          EnergyRecoverySettings energyRecoverySettings =  MapManager.SettingsController.EnergyRecoverySettings;   
          _energyRecoverySlot =  new EnergyRecoverySlotModel(energyRecoverySettings, cookingSlotSave);
      }
      
      
        protected override void Awake()
        {
            base.Awake();
            // Keeps the manager and its model alive across scene loads, so recovery keeps ticking
            // between scenes.
            DontDestroyOnLoad(gameObject);
            InitRecoverySlot();
        }

        private void OnEnable()
        {
            // Unity runs Awake before OnEnable, so the model already exists here. Re-enabling also
            // repeats the offline catch-up from the stored start time.
            ManageOfflineGeneratedEnergy();
        }

        private void Update()
        {
            if (!_energyRecoverySlot.IsCooking() && _energyRecoverySlot.EnougnPlaceForCooking(GetEnergyCount()))
            {
                _energyRecoverySlot.StartCooking();
            }

            if (!_energyRecoverySlot.IsReady())
            {
                return;
            }

            AddRecoveredEnergy();
            // Clearing after the grant means the next frame's idle check decides, against the new
            // energy count, whether another cycle starts.
            _energyRecoverySlot.FinishCooking();
        }

        private void AddRecoveredEnergy(int count = 1)
        {
            Player.IncreaseEnergyCount(Level.Balls.Scripts.EnergyIncreaseType.TimeRecovery,count);
        }

        private int GetEnergyCount()
        {
            return Player.GetEnergyCount();
        }

        private void ManageOfflineGeneratedEnergy()
        {
            var generatedBalls = _energyRecoverySlot.CalculateOfflineGeneratedEnergy(GetEnergyCount());
            if (generatedBalls > 0)
            {
                AddRecoveredEnergy(generatedBalls);
            }
        }

       
    }
}
