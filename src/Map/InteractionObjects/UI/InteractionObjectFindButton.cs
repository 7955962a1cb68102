/*
 * Shows an icon button that sends the player into a level picked for them, or to the out-of-energy
 * modal when they can't afford it. Init sets the icon from the consumable type, using the generic
 * resources sprite for None, and wires the click. On click, ChooseHouse picks a house.
 * OnButtonClick then either loads that house's level by its settings id, or shows
 * NoEnergyToStartModal and closes the parent panel through the callback given to Init.
 */
using System;
using Welvalin.Map.CookingSlots.Singletones;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class InteractionObjectFindButton : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        [SerializeField]
        private Button _button;
        [SerializeField] 
        private Sprite _resourcesSprite;
        private InteractionObjectConsumable _consumableType;
        private Action _closeParentPanel;

        public void Init(InteractionObjectConsumable consumableType, Action closeParentPanel)
        {
            _consumableType = consumableType;
            _closeParentPanel = closeParentPanel;
            _image.sprite = _consumableType != InteractionObjectConsumable.None
                ? SpriteManager.Instance.LoadSprite(_consumableType, false)
                : _resourcesSprite;
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(OnButtonClick);
        }

        private HouseModel ChooseHouse()
        {
            // With no consumable, the search covers houses in the same episode as the last opened
            // house and starts from that house itself.
            if (_consumableType == InteractionObjectConsumable.None)
            {
                var currentHouse = MapManager.GetHouseById(MapManager.GetLastOpenedHouseId());
                var currentEpisodeId = currentHouse.Settings.EpisodeId;
                var chosenHouse = currentHouse;
                foreach (var pair in MapManager.Houses)
                {
                    if (pair.Value.IsAllowedToPlay())
                    {
                        if (pair.Value.Settings.EpisodeId == currentEpisodeId &&
                            pair.Value.GetLevelResourcesRate() > chosenHouse.GetLevelResourcesRate())
                        {
                            chosenHouse = pair.Value;
                        }
                    }

                    // The check runs after every pair, playable or not, so the search stops once
                    // the held house has a rate of 1 or more; if the current house already has
                    // such a rate it is kept.
                    if (chosenHouse.GetLevelResourcesRate() >= 1f) break;
                }
                return chosenHouse;
            }
            // Only the first house offering the consumable is considered; an empty result or a
            // blocked first house falls back to the last opened house.
            var houseModels = MapManager.GetHouseModelsWithConsumable(_consumableType);
            if(houseModels.Length == 0)
                return MapManager.GetHouseById(MapManager.GetLastOpenedHouseId());
            var house = houseModels[0];
            if (house.IsBlocked())
                house = MapManager.GetHouseById(MapManager.GetLastOpenedHouseId());
            return house;
        }

        private void OnButtonClick()
        {
            // Listeners are cleared first, so repeat clicks do nothing until Init wires the button
            // again, whichever path follows.
            _button.onClick.RemoveAllListeners();
            var house = ChooseHouse();
            if (house == null) return;
            if (!Player.IsEnoughEnergyToStartLevel(house.GetEnergyCost()))
            {
                NoEnergyToStartModal.Show(EnergyRecoveryManager.Instance.EnergyRecoverySlot,
                    house,
                    true,
                    null,
                    house.GetEnergyCost());
                _closeParentPanel();
                return;
            }
            Shared.Scripts.Game.SceneManager.LoadLevel(house.Settings.Id);
        }
    }
}
