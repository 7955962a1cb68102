/*
 * Shows one pack content entry as a resource or spell icon with a count, and animates the count
 * toward a target after Changed is called. Init, SetCurrentValue and Changed only set the begin,
 * end and timer fields; Update moves _currentValue toward _endValue each frame and writes it to
 * the text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Shop
{
    using Purchasing;
    using Shared.Scripts.Managers;

    public class ShopItemContent : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;

        [SerializeField] private Image _resourceImage;
        [SerializeField] private Image _spellImage;
        [SerializeField] private GameObject _spellGameObject;

        private int _currentValue;
        private int _beginValue;
        private int _endValue;
        private float _time;
        private float _duration;

        private RectTransform _rectTransform;


        public RectTransform RectTransform => _rectTransform ?? (_rectTransform = GetComponent<RectTransform>());

        public void Init(PackContentItem item)
        {
            _beginValue = item.Count;
            _endValue = item.Count;
            // With _time already at _duration, the first Update after Init snaps the displayed
            // value to the count instead of animating.
            _time = 1;
            _duration = 1;

            if (item.Type == PackItemType.Resource)
            {
                _resourceImage.gameObject.SetActive(true);
                _spellGameObject.SetActive(false);
                _resourceImage.sprite =
                    SpriteManager.Instance.LoadSprite(((ResourceContentItem)item).ResourceType);
            }
            else
            {
                _resourceImage.gameObject.SetActive(false);
                _spellGameObject.SetActive(true);
                _spellImage.sprite = SpriteManager.Instance.LoadSprite(((SpellContentItem)item).SpellCategory);
            }

            _text.text = $"{item.Count}";
        }

        public void SetCurrentValue(int value)
        {
            // Setting both end and current makes Update idle until the next Changed.
            _endValue = value;
            _currentValue = value;
            _text.text = value.ToString();
        }

        public void Changed(int count)
        {
            _beginValue = _currentValue;
            // The target grows from the previous target, so calls made mid-animation add up, while
            // the animation restarts from the value currently shown.
            _endValue += count;
            _time = 0;
        }

        private void Update()
        {
            if (_currentValue == _endValue)
            {
                return;
            }

            _time += Time.deltaTime;
            if (_time >= _duration)
            {
                _beginValue = _endValue;
                _currentValue = _endValue;
            }
            else
            {
                // With the one-second duration from Init, going from 10 to 15 gives 12.5 after 0.5
                // seconds, shown as 12 after truncation.
                _currentValue = (int)Mathf.Lerp(_beginValue, _endValue, _time / _duration);
            }

            _text.text = _currentValue.ToString();
        }
    }
}
