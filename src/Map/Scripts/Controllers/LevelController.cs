/*
 * Connects one map house to its LevelView. On enable it fetches the HouseModel by the serialized
 * id and subscribes to its consumable, upgrade and status events, which update the view. An
 * upgrade also saves both the map and the player. The episode controller calls OnEpisodeStabilized
 * to start a pending complete-level animation. ContinueCompleteLevelAnimation passes that
 * animation on to the house after the last one won.
 */
#region

using System.Collections;
using I2.Loc;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.Scripts.Views;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.UI;
using Shared.Enums;
using Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using UnityEngine;

#endregion

namespace Welvalin.Map.Scripts.Controllers
{
    public class LevelController : MonoBehaviour
    {
        [SerializeField] private int _id;

        private LevelView _view;

        private EpisodeSceneController _episodeSceneController;

        public int Id
        {
            get { return _id; }
        }

        public HouseModel HouseModel { get; private set; }

        public LevelView View
        {
            get { return _view ?? (_view = GetComponent<LevelView>()); }
        }

        /// <summary>
        /// Example: when SessionLastWinHouseId is 5, the house with Id 6 is looked up. It continues
        /// the animation only if that house's status is Current. Returns false when no house has
        /// been won this session, when the next Id is missing, or when the next house is not
        /// Current.
        /// </summary>
        public bool ContinueCompleteLevelAnimation()
        {
            if (Shared.Scripts.Game.MapManager.SaveController.SessionLastWinHouseId <= 0)
            {
                return false;
            }

            int nextLevel = Shared.Scripts.Game.MapManager.SaveController.SessionLastWinHouseId + 1;
            // Reads the field directly. It is filled when OnEnable passes the
            // EpisodeSceneController property to View.Init.
            if (!_episodeSceneController.LevelControllers.TryGetValue(nextLevel, out var controller))
            {
                return false;
            }
            if (controller.HouseModel.Status != HouseStatus.Current)
            {
                return false;
            }
            if (!EpisodeSceneController.ScrollableCamera.SkipMoveCameraToNextLevel)
            {
                EpisodeSceneController.ScrollableCamera.MoveCameraToTarget(controller.View.IconAnchorTransform, null, true);
            }

            controller.View.ContinueCompleteLevelAnimation();
            return true;
        }

        public void OnEpisodeStabilized()
        {
            View.TryStartCompleteLevelAnimation();
        }

        public IEnumerator ShowPopup()
        {
            // Short delay before the popup opens. It is started as a coroutine from the tap
            // handler.
            yield return new WaitForSeconds(0.2f);

            string popupText = string.Empty;

            switch (HouseModel.Status)
            {
                case HouseStatus.Closed:
                    // For a closed house the text names the house before it. Example: Settings.Id
                    // 7 formats as 6. Houses with a boss on the current level use a separate text
                    // instead.
                    popupText = HouseModel.HasBossOnCurrentLevel()
                        ? ScriptLocalization.Main.popup_fun_king
                        : string.Format(ScriptLocalization.Main.popup_closed_house, HouseModel.Settings.Id - 1);
                    break;
                case HouseStatus.Blocked:
                    popupText = string.Format(ScriptLocalization.Main.popup_start_blocked_by, GetLocalizedBlockerName()
                    );
                    break;
            }

            // For statuses other than Closed and Blocked, popupText is still empty when the popup
            // is shown.
            DummyPopUpPanel infoPopup = (DummyPopUpPanel) PanelsManager.Instance.GetPanel(PopUpPanelType.DummyPanel);
            infoPopup.Init(popupText, View.IconAnchorTransform.position, gameObject, DummyPopupPanelStyle.Small);
            PanelsManager.Instance.ShowPanel(infoPopup);
        }

        private EpisodeSceneController EpisodeSceneController
        {
            get { return _episodeSceneController ?? (_episodeSceneController = FindObjectOfType<EpisodeSceneController>()); }
        }
        
        private void OnEnable()
        {
            // The model is fetched again on every enable. OnDisable unsubscribes from this same
            // instance, so the two calls must stay paired.
            HouseModel = Shared.Scripts.Game.MapManager.GetHouseById(_id);
            HouseModel.OnConsumableChanged += ConsumableChanged;
            HouseModel.OnLevelUpgraded += HouseUpgraded;
            HouseModel.OnStatusChanged += OnStatusChanged;
            View.Init(HouseModel, EpisodeSceneController);
        }

        private void OnDisable()
        {
            HouseModel.OnConsumableChanged -= ConsumableChanged;
            HouseModel.OnLevelUpgraded -= HouseUpgraded;
            HouseModel.OnStatusChanged -= OnStatusChanged;
        }

        private void ConsumableChanged(InteractionObjects.Enums.InteractionObjectConsumable consumable)
        {
            View.UpdateConsumableIcon();
        }

        private string GetLocalizedBlockerName()
        {
            var blockerInteractionObject = Shared.Scripts.Game.MapManager.GetInteractionObjectByAlias(HouseModel.Settings.BlockerAlias);
            // Returns an empty string when no interaction object matches the blocker alias. The
            // popup then shows the blocked text with no name.
            return blockerInteractionObject == null
                ? string.Empty
                : ScriptLocalization.Get(blockerInteractionObject.Settings.NameLocalizationKey);
        }

        private void HouseUpgraded(int newLevel)
        {
            // The model shown for the new level is switched before the upgrade effect plays. After
            // that, the map save and then the player save are written.
            View.EnableModelByStatus();
            View.PlayUpgradeEffect(newLevel);
            SaveManager.MapSaveController.Save();
            SaveManager.PlayerSaveController.Save();
        }

        private void OnStatusChanged(HouseStatus houseStatus)
        {
            // Status changes for houses that cannot be played leave the view as it is.
            if (HouseModel.IsAllowedToPlay())
            {
                View.UpdateStatus();
            }
        }
    }
}
