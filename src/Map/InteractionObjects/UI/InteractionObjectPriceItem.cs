/*
 * Shows one price entry: the resource's sprite and a text built from the required count and the
 * player's current stock of that resource.
 */
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class InteractionObjectPriceItem : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        [SerializeField]
        private TextMeshProUGUI _text;

        public void Init(PriceItem priceItem)
        {
            _image.sprite = SpriteManager.Instance.LoadSprite(priceItem.Resource);
            var playersResources = Player.GetResources(priceItem.Resource);
            // The required count goes first and the player's stock second.
            _text.text = UiTextColors.CreateFormatedString(priceItem.Count, playersResources);
        }
    }
}
