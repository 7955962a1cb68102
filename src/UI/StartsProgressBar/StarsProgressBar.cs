using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.StartsProgressBar
{
    public class StarsProgressBar : MonoBehaviour
    {
        [SerializeField] private Image[] _starFills;
        [SerializeField] private TextMeshProUGUI _pointsText;
        [SerializeField] private float _duration = 1f;

        public void SetCurrentValue(float[] fillPerStar)
        {
            StopAllCoroutines();
            for (var i = 0; i < _starFills.Length && i < fillPerStar.Length; i++)
            {
                _starFills[i].fillAmount = fillPerStar[i];
            }
        }

        public void SetCollectedValue(float[] newFill, int points)
        {
            StopAllCoroutines();
            Play(Animate(newFill, 0, points));
        }

        public void PlayComboPointsAnimation(int points, int comboPoints)
        {
            Play(Animate(null, points, points + comboPoints));
        }

        // A hidden bar (the lose form's) does not animate: a coroutine can't start on an inactive object.
        private void Play(IEnumerator animation)
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(animation);
            }
        }

        private IEnumerator Animate(float[] newFill, int pointsFrom, int pointsTo)
        {
            var startFill = new float[_starFills.Length];
            for (var i = 0; i < _starFills.Length; i++)
            {
                startFill[i] = _starFills[i].fillAmount;
            }

            for (var time = 0f; time < _duration; time += Time.deltaTime)
            {
                Apply(startFill, newFill, pointsFrom, pointsTo, time / _duration);
                yield return null;
            }

            Apply(startFill, newFill, pointsFrom, pointsTo, 1f);
        }

        private void Apply(float[] startFill, float[] newFill, int pointsFrom, int pointsTo, float progress)
        {
            for (var i = 0; newFill != null && i < _starFills.Length && i < newFill.Length; i++)
            {
                _starFills[i].fillAmount = Mathf.Lerp(startFill[i], newFill[i], progress);
            }

            if (_pointsText != null)
            {
                _pointsText.text = Mathf.RoundToInt(Mathf.Lerp(pointsFrom, pointsTo, progress)).ToString();
            }
        }
    }
}
