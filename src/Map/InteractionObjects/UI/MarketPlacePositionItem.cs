/*
 * Fills one exchange row with the price resource and count on one side and the received resource
 * and count on the other. The confirm button is interactable only when Player.EnoughResource
 * reports the price is covered, and its click runs the callback given by MarketPlaceObjectModal.
 */
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Map.InteractionObjects.Json;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class MarketPlacePositionItem : MonoBehaviour
    {
        [SerializeField]
        private Image _imageFrom;
        [SerializeField]
        private TextMeshProUGUI _textFrom;
        [SerializeField]
        private Image _imageTo;
        [SerializeField]
        private TextMeshProUGUI _textTo;
        [SerializeField]
        private Button _confirmButton;
        /// <summary>
        /// Defaults to red; a value set in the inspector replaces it.
        /// </summary>
        [SerializeField]
        private Color _disabledTextColor = Color.red;
        private MarketPlaceExchangePosition _positionSettings;
        /// <summary>
        /// Field for marketplace Tutor
        /// </summary>
        public Button ConfirmButton => _confirmButton;

        public void Init(MarketPlaceObjectModal modal, MarketPlaceExchangePosition positionSettings,
            UnityAction confirmButtonAction = null)
        {
            _positionSettings = positionSettings;
            _imageFrom.sprite = SpriteManager.Instance.LoadSprite(_positionSettings.From.Resource);
            _textFrom.text = _positionSettings.From.Count.ToString();
            var enoughResources = Player.EnoughResource(_positionSettings.From);
            if (!enoughResources)
            {
                // Set only when the player is short; nothing here restores the original colour.
                _textFrom.color = _disabledTextColor;
            }
            _confirmButton.interactable = enoughResources;
            _imageTo.sprite = SpriteManager.Instance.LoadSprite(_positionSettings.To.Resource);
            _textTo.text = _positionSettings.To.Count.ToString();
            // The callback is added to any listeners already on the button; none are removed here.
            _confirmButton.onClick.AddListener(confirmButtonAction);
        }
    }
}
