/*
 * Shows how close a house's level resources rate is to full, turns red below 30% and, in that
 * case, offers a one-time upgrade button when an upgrade exists.
 */
using System;
using Welvalin.Map.Houses.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.StartLevelPopUp
{
    public class ResourceLimitSlider : MonoBehaviour
    {
        [SerializeField] private Slider _slider;
        [SerializeField] private Color _greenColor;
        [SerializeField] private Color _redColor;
        [SerializeField] private Image _fillImage;
        [SerializeField] private Button _upgradeButton;
        [SerializeField] private Image _rightImage;

        private HouseModel _houseModel;
        private bool _isClicked;

        public void Init(HouseModel houseModel, Action onUpgradeButtonClicked)
        {
            _isClicked = false;
            _houseModel = houseModel;
            float levelResourcesRate = houseModel.GetLevelResourcesRate();
            // A rate of 0.25 counts as not enough: red fill, right image hidden, upgrade button
            // shown if available. A rate of 0.5 gives green fill and shows the right image.
            bool isNotEnough = levelResourcesRate < 0.3;
            _slider.minValue = 0f;
            _slider.maxValue = 1f;
            _slider.value = levelResourcesRate;
            _fillImage.color = isNotEnough ? _redColor : _greenColor;
            _upgradeButton.gameObject.SetActive(isNotEnough && _houseModel.HasAvailableUpgrade());
            _rightImage.gameObject.SetActive(!isNotEnough);
            if (isNotEnough && _houseModel.HasAvailableUpgrade())
            {
                _upgradeButton.onClick.RemoveAllListeners();
                _upgradeButton.onClick.AddListener(() =>
                {
                    // Lets the callback fire only once per Init, even if the button is tapped
                    // repeatedly.
                    if (_isClicked)
                        return;
                    _isClicked = true;
                    onUpgradeButtonClicked.Invoke();
                });
            }
        }
    }
}
