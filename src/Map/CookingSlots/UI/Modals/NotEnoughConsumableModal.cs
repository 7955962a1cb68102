/*
 * Modal shown when the player lacks a repair consumable. Init shows the consumable's sprite and
 * how many more are needed. It also wires a button that pans the episode camera to the house whose
 * Consumable matches and points a quest arrow at that house's icon.
 */
using System.Linq;
using FMODUnity;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.Scripts.Controllers;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 649

namespace Welvalin.Map.CookingSlots.UI.Modals
{
   public class NotEnoughConsumableModal : ModalPanel
   {
      [SerializeField]
      private Image _consumableImage;

      [SerializeField]
      private TMPro.TextMeshProUGUI _consumableCount;

      [SerializeField]
      private Button _gotoButton;

      [SerializeField]
      private Button _closeButton;

      private RepairPrice _repairPrice;

      public void Init(RepairPrice repairPrice)
      {
         _repairPrice = repairPrice;

         _consumableImage.sprite =
            MonoSingleton<Shared.Scripts.Managers.SpriteManager>.Instance.LoadSprite(_repairPrice.Consumable.Consumable, false);

         int ownedCount = Player.GetRepairConsumableCount(_repairPrice.Consumable.Consumable);
         // Shows the shortfall, not the full price; for example, 5 required and 2 owned gives 3.
         int needCount = _repairPrice.Consumable.Count - ownedCount;
         _consumableCount.text = needCount.ToString();

         _gotoButton.onClick.RemoveAllListeners();
         _gotoButton.onClick.AddListener(() =>
         {
            RuntimeManager.PlayOneShot(ButtonClickEvent);
            // Takes the first house whose Consumable matches. If there is no such house, no
            // EpisodeSceneController, or no level controller for that house id, the click does
            // nothing and the modal stays open.
            HouseModel model = Shared.Scripts.Game.MapManager.Houses.Values.FirstOrDefault(x => x.Consumable == _repairPrice.Consumable.Consumable);
            var episodeSceneController = FindObjectOfType<EpisodeSceneController>();
            if (model == null || episodeSceneController == null || !episodeSceneController.LevelControllers.ContainsKey(model.Settings.Id))
            {
               return;
            }

            // Listeners are dropped before the camera move, so repeated taps during the pan do not
            // start another one.
            _gotoButton.onClick.RemoveAllListeners();
            var _levelController = episodeSceneController.LevelControllers[model.Settings.Id];
            // The arrow is placed only once the camera reaches the icon, and only then does the
            // modal close with Close(true).
            episodeSceneController.ScrollableCamera.MoveCameraToTarget(_levelController.View.IconAnchorTransform, () =>
            {
               var position = _levelController.View.GetIconAnchorPosition();
               QuestArrow.Instance.Init(position);
               QuestArrow.Instance.Show();
               Close(true);
            });
         });

         _closeButton.onClick.RemoveAllListeners();
         _closeButton.onClick.AddListener(() =>
         {
            RuntimeManager.PlayOneShot(ButtonClickEvent);
            Close();
         });
      }
   }
}
