using System;
using System.Collections;
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Arkanoid.UI.Camera
{
    public class FlyingCameraController : MonoBehaviour
    {
        [SerializeField] private Transform _camera;
        [SerializeField] private Transform _cavePoint;
        [SerializeField] private Transform _fieldPoint;
        [SerializeField] private float _flyTime = 2f;

        public QAction OnCameraReady = new QAction();

        private Level _level;

        private Level Level => _level ?? (_level = FindObjectOfType<Level>());

        public void FlyFromCave()
        {
            StartCoroutine(Fly(_cavePoint, _fieldPoint, () =>
            {
                OnCameraReady.Invoke();
                Level.LevelMessagesManager.Run();
            }));
        }

        public void FlyToCave(Action onFinished)
        {
            StartCoroutine(Fly(_fieldPoint, _cavePoint, onFinished));
        }

        private IEnumerator Fly(Transform from, Transform to, Action onFinished)
        {
            for (var time = 0f; time < _flyTime; time += Time.deltaTime)
            {
                _camera.position = Vector3.Lerp(from.position, to.position, time / _flyTime);
                _camera.rotation = Quaternion.Lerp(from.rotation, to.rotation, time / _flyTime);
                yield return null;
            }

            _camera.position = to.position;
            _camera.rotation = to.rotation;
            onFinished();
        }
    }
}
