/*
 * Shows collected level resources as counters that count up from zero, plus an optional consumable
 * icon. RewardTemplate assigns positive resources to its item slots in a fixed order, and Play
 * starts every slot counting and animating.
 */
using System.Collections.Generic;
using TMPro;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;
using Welvalin.Map.InteractionObjects.Enums;


namespace Welvalin.EndLevelPanel
{
    internal sealed class ResourceItem : MonoBehaviour
    {
        private const string PlayKey = "Play";

        [SerializeField] private float _speed;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Animator _animator;
        [SerializeField] private Image _resourceImage;

        private bool _isPlay;

        private float _value;
        private int _targetValue;

        private ResourceType _resourceType;

        public void Init(ResourceType resType, int value)
        {
            _resourceType = resType;
            _value = 0;
            _targetValue = value;
            _text.text = "0";
            _resourceImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(_resourceType);
        }

        public void Play()
        {
            _isPlay = true;
            _animator.SetBool(PlayKey, _isPlay);
        }

        /// <summary>
        /// Moves the shown value toward the target at _speed per second and shows its integer part.
        /// MoveTowards lands exactly on the target, which ends counting and the animation. At speed
        /// 100 a target of 250 takes 2.5 seconds, and a target of 0 stops on the first frame.
        /// </summary>
        private void Update()
        {
            if (!_isPlay)
            {
                return;
            }

            _value = Mathf.MoveTowards(_value, _targetValue, _speed * Time.deltaTime);
            _text.text = ((int) _value).ToString();
            if (_value != _targetValue)
            {
                return;
            }

            _text.text = _value.ToString();
            _isPlay = false;
            _animator.SetBool(PlayKey, _isPlay);
        }
    }

    public class RewardTemplate : MonoBehaviour
    {
        [SerializeField] private ResourceItem[] _resourceItems;
        [SerializeField] private GameObject _resourcesGrid;
        [SerializeField] private GameObject _consumableContainer;
        [SerializeField] private Image _consumableImage;

        private readonly ResourceType[] _resourceTypes =
        {
            ResourceType.Elixir,
            ResourceType.Crystal,
            ResourceType.Wood,
            ResourceType.Coin
        };

        public int ResourcesCount()
        {
            return _resourceItems.Length;
        }

        /// <summary>
        /// Every type in _resourceTypes must be a key of collectedResources, as the indexer throws
        /// otherwise, and the positive ones must not outnumber the item slots. Slots fill in
        /// Elixir, Crystal, Wood, Coin order, skipping amounts that are not positive.
        /// </summary>
        public void Init(Dictionary<ResourceType, int> collectedResources, InteractionObjectConsumable consumable)
        {
            gameObject.SetActive(true);
            _resourcesGrid.SetActive(true);

            var index = 0;
            foreach (var type in _resourceTypes)
            {
                if (collectedResources[type] > 0)
                {
                    _resourceItems[index++].Init(type, collectedResources[type]);
                }
            }

            // The consumable container shows only for a consumable other than None, and only that
            // case loads a sprite.
            _consumableContainer.SetActive(consumable != InteractionObjectConsumable.None);
            if (consumable != InteractionObjectConsumable.None)
            {
                _consumableImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(consumable);
            }
        }

        public void Play()
        {
            for (var i = 0; i < _resourceItems.Length; i++)
            {
                _resourceItems[i].Play();
            }
        }
    }
}
