using UnityEngine;

namespace Welvalin.Arkanoid.UI.Camera
{
    public class ShakeController : MonoBehaviour
    {
        [SerializeField] private Transform _target;
        [SerializeField] private float _amplitude = 0.2f;
        [SerializeField] private float _bossShakeTime = 0.5f;
        [SerializeField] private float _bombingSpellShakeTime = 0.3f;

        private Vector3 _origin;
        private float _timeLeft;
        private bool _playing;

        public void PlayBossShake()
        {
            Shake(_bossShakeTime);
        }

        public void PlayEarthshakeSpellShake(float duration)
        {
            Shake(duration);
        }

        public void PlayBombingSpellShake()
        {
            Shake(_bombingSpellShakeTime);
        }

        public void StartPlayShake()
        {
            _playing = true;
        }

        public void StopPlayShake()
        {
            _playing = false;
        }

        private void Shake(float duration)
        {
            _timeLeft = Mathf.Max(_timeLeft, duration);
        }

        private void Awake()
        {
            _origin = _target.localPosition;
        }

        private void Update()
        {
            if (_timeLeft > 0f)
            {
                _timeLeft -= Time.deltaTime;
            }

            _target.localPosition = _playing || _timeLeft > 0f
                ? _origin + new Vector3(Random.Range(-_amplitude, _amplitude), 0f, Random.Range(-_amplitude, _amplitude))
                : _origin;
        }
    }
}
