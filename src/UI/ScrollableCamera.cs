using System;
using System.Collections;
using Welvalin.App;
using UnityEngine;

namespace Welvalin.UI
{
    public class ScrollableCamera : MonoBehaviour
    {
        private const string BlockInputTag = "ScrollableCamera";

        [SerializeField] private Vector3 _targetOffset;
        [SerializeField] private float _moveTime = 0.5f;

        public bool SkipMoveCameraToNextLevel { get; set; }

        public void MoveCameraToTarget(Transform target, Action onArrived, bool blockInput = false)
        {
            StopAllCoroutines();
            TouchInputSwitcher.EnabledInput(BlockInputTag);
            if (blockInput)
            {
                TouchInputSwitcher.DisableInput(BlockInputTag, _moveTime);
            }

            var position = target.position + _targetOffset;
            position.y = transform.position.y;
            StartCoroutine(MoveTo(position, onArrived));
        }

        private IEnumerator MoveTo(Vector3 position, Action onArrived)
        {
            var startPosition = transform.position;
            for (var time = 0f; time < _moveTime; time += Time.deltaTime)
            {
                transform.position = Vector3.Lerp(startPosition, position, time / _moveTime);
                yield return null;
            }

            transform.position = position;
            TouchInputSwitcher.EnabledInput(BlockInputTag);
            if (onArrived != null)
            {
                onArrived();
            }
        }
    }
}
