using System.Collections;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.UI
{
    public class QuestArrow : MonoSingleton<QuestArrow>
    {
        [SerializeField] private GameObject _arrow;
        [SerializeField] private float _showTime = 3f;

        public void Init(Vector3 position)
        {
            transform.position = position;
        }

        public void Show()
        {
            StopAllCoroutines();
            StartCoroutine(ShowForTime());
        }

        private IEnumerator ShowForTime()
        {
            _arrow.SetActive(true);
            yield return new WaitForSeconds(_showTime);
            _arrow.SetActive(false);
        }
    }
}
