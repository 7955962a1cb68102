/*
 * Fills a reward widget with up to two rewards, loading each icon by name from the SpriteManager
 * singleton and writing each value with a leading plus, so a value string of 50 reads +50. The
 * reward slots and the optional divider are shown or hidden to match the count.
 */
using System.Collections.Generic;
using Welvalin.Quests.Rewards;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Quests.Behaviour
{
    public class QuestReward : MonoBehaviour
    {
        [SerializeField] private GameObject _firstReward;
        [SerializeField] private GameObject _secondReward;

        [SerializeField] private GameObject _splitItem;
        [SerializeField] private Image _firstImage;
        [SerializeField] private TextMeshProUGUI _firstValue;

        [SerializeField] private Image _secondImage;
        [SerializeField] private TextMeshProUGUI _secondValue;

        /// <summary>
        /// The first getter returns the icon image's rect, while the second returns the rect of the
        /// whole second reward object.
        /// </summary>
        public RectTransform FistRewardRectTransform => _firstImage.GetComponent<RectTransform>();
        public RectTransform SecondRewardRectTransform => _secondReward.GetComponent<RectTransform>();

        /// <summary>
        /// Zero rewards hide everything, one reward shows only the first slot, and two or more show
        /// both slots and the divider; entries past index 1 are not shown. When LoadSprite returns
        /// null, the image keeps its current sprite.
        /// </summary>
        public void SetRewards(List<QuestRewardBase> rewards)
        {
            if (rewards.Count <= 0)
            {
                _firstReward.gameObject.SetActive(false);
                _secondReward.gameObject.SetActive(false);

                if (_splitItem != null)
                {
                    _splitItem.gameObject.SetActive(false);
                }

                return;
            }

            _firstImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(rewards[0].GetIconName()) ??
                                 _firstImage.sprite;
            _firstValue.text = string.Format($"+{rewards[0].GetValueString()}");

            if (rewards.Count == 1)
            {
                _firstReward.gameObject.SetActive(true);
                _secondReward.gameObject.SetActive(false);

                if (_splitItem != null)
                {
                    _splitItem.gameObject.SetActive(false);
                }

                return;
            }

            _secondImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(rewards[1].GetIconName()) ??
                                  _secondImage.sprite;
            _secondValue.text = string.Format($"+{rewards[1].GetValueString()}");

            _firstReward.gameObject.SetActive(true);
            _secondReward.gameObject.SetActive(true);

            if (_splitItem != null)
            {
                _splitItem.gameObject.SetActive(true);
            }
        }
    }
}
