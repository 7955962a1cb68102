// Stands in for DOTween Pro's DOTweenAnimation component (prefab-only): each time its object is enabled it plays over its duration, then calls its editor-wired onComplete.
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 1f;
        public UnityEvent onComplete = new UnityEvent();

        private void OnEnable()
        {
            var time = 0f;
            DOTween.To(() => time, t => time = t, 1f, duration).OnComplete(onComplete.Invoke);
        }
    }
}
