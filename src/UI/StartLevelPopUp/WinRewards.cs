using TMPro;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.StartLevelPopUp
{
    public class WinRewards : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _coinText;
        [SerializeField] private GameObject _consumableContainer;
        [SerializeField] private Image _consumableImage;

        public void Init(HouseModel house)
        {
            _coinText.text = house.GetLevelResources().Coin.ToString();

            var hasConsumable = house.Consumable != InteractionObjectConsumable.None;
            _consumableContainer.SetActive(hasConsumable);
            if (hasConsumable)
            {
                _consumableImage.sprite = SpriteManager.Instance.LoadSprite(house.Consumable);
            }
        }
    }
}
