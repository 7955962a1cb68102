using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Arkanoid.Combo
{
    public class ComboBarController : MonoBehaviour
    {
        private static readonly int TriggerLevelUp = Animator.StringToHash("LevelUp");

        [SerializeField] private Image _fill;
        [SerializeField] private Animator _animator;
        [SerializeField] private float _levelUpAnimationTime = 1f;

        private ComboManager _comboManager;
        private int _comboLevel;
        private float _animationTimeLeft;

        public bool IsPlayingAnimation => _animationTimeLeft > 0f;

        private void OnEnable()
        {
            _comboManager = FindObjectOfType<ComboManager>();
            _comboManager.OnScoreChanged += OnScoreChanged;
        }

        private void OnDisable()
        {
            _comboManager.OnScoreChanged -= OnScoreChanged;
        }

        private void OnScoreChanged(int comboLevel, float score, float pointsToNextLevel)
        {
            _fill.fillAmount = Mathf.Clamp01(score / pointsToNextLevel);
            if (comboLevel > _comboLevel)
            {
                _animator.SetTrigger(TriggerLevelUp);
                _animationTimeLeft = _levelUpAnimationTime;
            }

            _comboLevel = comboLevel;
        }

        private void Update()
        {
            if (_animationTimeLeft > 0f)
            {
                _animationTimeLeft -= Time.deltaTime;
            }
        }
    }
}
