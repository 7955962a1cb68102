/*
 * Health bar for the king brick that eases its fill image toward the latest health share instead
 * of jumping to it. The bar can be shown only after SetCanBeOpened has been called.
 */
using System;
using Welvalin.Arkanoid.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Bricks
{
    public sealed class KingBrickHealthBar : BrickHealthBar, IGamePhasePanelItem
    {
        [SerializeField] private Image _scoreImage;
        [SerializeField] private Transform _container;

        public bool CanBeOpened { get; private set; }

        /// <summary>
        /// Only the new health is kept; the previous value is ignored, and Update animates toward
        /// the new one.
        /// </summary>
        internal override void SetValue(int prevHealth, int currentHealth)
        {
            _targetValue = currentHealth;
            IsMove = true;
        }

        private float _targetValue;

        /// <summary>
        /// This is left empty so the base class does not set the fill directly; the easing in
        /// Update does that instead.
        /// </summary>
        protected override void UpdateFill(int currentHp)
        {
        }

        private void Awake()
        {
            CanBeOpened = false;
            _scoreImage.fillAmount = 1;
        }

        public void SetCanBeOpened()
        {
            CanBeOpened = true;
        }

        public void Open()
        {
            if (CanBeOpened == false) return;
            _container.gameObject.SetActive(true);
        }

        public void Close()
        {
            _container.gameObject.SetActive(false);
        }

        protected override void Update()
        {
            if (!IsMove) return;
            
            // For example, target 30 with StartHealthCount 100 gives 0.3. The fill moves toward it
            // at Speed per second and stops once it is within 0.01.
            var fillAmount = _targetValue / StartHealthCount;
            _scoreImage.fillAmount = Mathf.MoveTowards(_scoreImage.fillAmount, fillAmount, Speed * Time.deltaTime);
            if (Math.Abs(_scoreImage.fillAmount - fillAmount) < 0.01f)
            {
                IsMove = false;
            }
        }
    }
}
