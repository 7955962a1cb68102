/*
 * A shop button view that shows a spell sprite, a count and a price, and exposes its Button so
 * other code can wire the click.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.BuySpellPanel
{
    public class BuySpellButton : MonoBehaviour
    {
        [SerializeField] private Image _spellImage;
        [SerializeField] private Image _spellImageSuccess;
        [SerializeField] private TextMeshProUGUI _countsText;
        [SerializeField] private TextMeshProUGUI _priceText;
        [SerializeField] private Button _button;
        public Button Button => _button;
        
        public void SetParameters(Sprite sprite, int price, int count)
        {
            SetSprite(sprite);
            _countsText.text = count.ToString();
            _priceText.text = price.ToString();
        }

        /// <summary>
        /// The success image is optional; when assigned, it mirrors the main sprite.
        /// </summary>
        public void SetSprite(Sprite sprite)
        {
            _spellImage.sprite = sprite;

            if (_spellImageSuccess != null)
            {
                _spellImageSuccess.sprite = sprite;
            }
        }
    }
}
