using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Bricks
{
    public class BrickHealthBar : MonoBehaviour
    {
        [SerializeField] private Image _fillImage;
        [SerializeField] private float _speed = 2f;

        private float _currentValue;
        private int _targetHealth;

        protected bool IsMove { get; set; }
        protected int StartHealthCount { get; private set; }
        protected float Speed => _speed;

        public void SetStartHealthCount(int healthCount)
        {
            StartHealthCount = healthCount;
            _targetHealth = healthCount;
            _currentValue = healthCount;
            IsMove = false;
            UpdateFill(healthCount);
        }

        internal virtual void SetValue(int prevHealth, int currentHealth)
        {
            _currentValue = prevHealth;
            _targetHealth = currentHealth;
            IsMove = true;
        }

        protected virtual void UpdateFill(int currentHp)
        {
            _fillImage.fillAmount = StartHealthCount > 0 ? (float) currentHp / StartHealthCount : 0f;
        }

        protected virtual void Update()
        {
            if (!IsMove)
            {
                return;
            }

            _currentValue = Mathf.MoveTowards(_currentValue, _targetHealth, Speed * Time.deltaTime);
            UpdateFill(Mathf.CeilToInt(_currentValue));

            if (Mathf.Approximately(_currentValue, _targetHealth))
            {
                IsMove = false;
            }
        }
    }
}
