using System;
using System.Collections;
using UnityEngine;

namespace Welvalin.Arkanoid.UI.ComixEffects
{
    public class ComixEffectManager : MonoBehaviour
    {
        [SerializeField] private GameObject _start;
        [SerializeField] private GameObject _victory;
        [SerializeField] private GameObject _extraStep;
        [SerializeField] private float _showTime = 1.5f;

        public void ShowStart(Action onComplete)
        {
            StartCoroutine(Show(_start, 0f, onComplete));
        }

        public void ShowVictory(Action onComplete, float delay)
        {
            StartCoroutine(Show(_victory, delay, onComplete));
        }

        public void ShowExtraStep(Action onComplete)
        {
            StartCoroutine(Show(_extraStep, 0f, onComplete));
        }

        private IEnumerator Show(GameObject comix, float delay, Action onComplete)
        {
            yield return new WaitForSeconds(delay);
            comix.SetActive(true);
            yield return new WaitForSeconds(_showTime);
            comix.SetActive(false);
            onComplete();
        }
    }
}
