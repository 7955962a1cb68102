/*
 * This view drives the energy slot UI from the recovery model that EnergyRecoveryManager owns. In
 * Start it initialises the counter and timer views, wires the button to the energy window and
 * subscribes to the player's energy speed-up event, which plays a delayed animation. OnDisable
 * removes that subscription unless the model is null. The speed-up path turns the seconds left
 * until storage is full into a coin price and charges it. On success it tops energy up to the
 * settings maximum and ends the running recovery cycle; otherwise it shows a not-enough-resources
 * modal with that price.
 */
using Welvalin.Managers;
using Welvalin.Map.CookingSlots.Singletones;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.UI.ResourceInfoPopup;
using global::Shared.Enums;
using global::Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;


namespace Welvalin.Map.CookingSlots.Controllers
{
    public class EnergyRecoverySlotView : MonoBehaviour
    {
       
        
#region UiFields

        [SerializeField] protected Transform ContextPopupAnchor;
        [SerializeField] protected Button Button;
        [SerializeField] private EnergyCounterView _energyCounterView;
        [SerializeField] private EnergyRecoveryTimerView _energyRecoveryTimerView;
        [SerializeField] private Animator _speedUpAnimator;
#endregion
        private Camera _mainCamera;
        private Camera _uiCamera;
        private global::Welvalin.UI.ContextPopup.ContextPopup _contextPopup;

        #region Getters

        /// <summary>
        /// Looks up the camera by the object name "UICamera" on first access and caches it, so
        /// later reads skip the scene search.
        /// </summary>
        private Camera UiCamera => _uiCamera ??
                                   (_uiCamera = GameObject.Find("UICamera").GetComponent<Camera>());

        private Camera MainCamera => _mainCamera ?? (_mainCamera = Camera.main);

        /// <summary>
        /// Null when the manager singleton does not exist, so callers such as OnDisable must handle
        /// a missing model.
        /// </summary>
        private Models.EnergyRecoverySlotModel Model
        {
            get { return EnergyRecoveryManager.Instance == null ? null : EnergyRecoveryManager.Instance.EnergyRecoverySlot; }
        }

        #endregion

        private void Start()
        {
            Button.onClick.AddListener(OpenEnergyBuyWindow);
            
            _energyCounterView.Init();
            _energyRecoveryTimerView.Init(Model);
            Game.Player.OnEnergySpeedUp += OnEnergySpeedUp;
        }

        private void OnEnergySpeedUp(Level.Balls.Scripts.EnergyIncreaseType type)
        {
            // Video-reward speed-ups wait 0.8 s before the animation trigger; every other increase
            // type waits 0.2 s.
            float delay = type == Level.Balls.Scripts.EnergyIncreaseType.VideoReward ? 0.8f : 0.2f;
            CoroutineManager.RunWithDelay(() =>{
                _speedUpAnimator.SetTrigger("Speedup");
            }, delay);
        }

        

        private void OnDisable()
        {
            if (Model == null)
            {
                return;
            }

            Game.Player.OnEnergySpeedUp -= OnEnergySpeedUp;
        }

        
       
        private void OpenEnergyBuyWindow()
        {
            int ballsOwned = Game.Player.GetEnergyCount();
            var model = EnergyRecoveryManager.Instance.EnergyRecoverySlot;
            int settingsAmount = model.Settings.MaxAmount;
            // Below the maximum, the no-energy modal opens instead of the popup. For example, with
            // MaxAmount 5 and 3 owned, the modal shows and the method returns.
            if (ballsOwned < settingsAmount)
            {
                UI.Modals.NoEnergyToStartModal.Show(model);
                return;
            }
            var popup = ((EnergyPopupPanel) MonoSingleton<PanelsManager>.Instance.GetPanel(PopUpPanelType.Energy));
            // Projects the anchor through the UI camera to screen space, then back through the
            // main camera, so the popup opens at the same on-screen spot in main-camera world
            // space.
            Vector3 screenPos = UiCamera.WorldToScreenPoint(ContextPopupAnchor.position);
            var openPos = MainCamera.ScreenToWorldPoint(screenPos);
            popup.Init(openPos, gameObject);
            MonoSingleton<PanelsManager>.Instance.ShowPanel(popup);
        }

        public void SpeedUpCallback()
        {
            SpeedUpCallback(Model, 1f);
        }
        
        private static bool SpeedUpCallback(Models.EnergyRecoverySlotModel model, float priceMultiplier = 1f)
        {
            var ballsOwned = Game.Player.GetEnergyCount();
            PriceItem price = new PriceItem()
            {
                Resource = ResourceType.Coin,
                Count = (int) (Game.Player.SecondsToCoins(model.SecondsToFullStorage(ballsOwned)) * priceMultiplier)
            };
            bool success = Game.Player.TakeResources(price);

            if (success)
            {
                // Tops energy up to MaxAmount. The clamp keeps the added amount from going
                // negative when the player already holds more than the maximum.
                int newBallsCount = model.Settings.MaxAmount - ballsOwned;
                if (newBallsCount < 0)
                {
                    newBallsCount = 0;
                }
                Game.Player.IncreaseEnergyCount(Level.Balls.Scripts.EnergyIncreaseType.RecoverySpeedUp,newBallsCount);
                // Clearing the cycle lets EnergyRecoveryManager.Update start a fresh one on a
                // later frame if there is room.
                model.FinishCooking();
                return true;
            }

            var noResPop = ((UI.Modals.NotEnoughResourcesModal) MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType.NotEnoughResources));
            noResPop.Init(new []{price});
            MonoSingleton<PanelsManager>.Instance.ShowPanel(noResPop);
            return false;
        }
    }
}
