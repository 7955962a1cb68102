using UnityEngine;

namespace Welvalin.Arkanoid
{
    /// <summary>
    /// Exposes Fog effect zone by the Ball entrance to fog zone.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class FogSection : MonoBehaviour
    {
        /// <summary>
        /// Fog play duration if exited.
        /// </summary>
        [SerializeField]
        private float _playTime;
        /// <summary>
        /// Проверка на нужность проигровать эффект дыма
        /// </summary>
        [SerializeField]
        private bool _isPlay; 

        /// <summary>
        /// Default Particle System
        /// </summary>
        [SerializeField]
        private ParticleSystemRenderer _defaulParticles;

        /// <summary>
        /// King Particle system
        /// </summary>
        [SerializeField]
        private ParticleSystemRenderer _kingParticles;

        /// <summary>
        /// Change it through IsKingFog so the two particle objects stay in sync.
        /// </summary>
        [SerializeField]
        private bool _isKingFog;

        /// <summary>
        /// Элемент проигрывающийся при явном вкючении конкретного тумана
        /// </summary>
        private bool IsKingFog
        {
            get => _isKingFog;
            set
            {
                _isKingFog = value;
                _defaulParticles.gameObject.SetActive(!_isKingFog);
                _kingParticles.gameObject.SetActive(_isKingFog);
            }
        }
        /// <summary>
        /// Fade in time to color
        /// </summary>
        [SerializeField]
        private float _fadeInDefaultTime = 1.5f;
        /// <summary>
        /// Fade out time to alpha
        /// </summary>
        [SerializeField]
        private float _fadeOutDefaultTime = 1.5f;
        /// <summary>
        /// Fade in time to color
        /// </summary>
        [SerializeField]
        private float _fadeInKingTime = 1.5f;
        /// <summary>
        /// Fade out time to alpha
        /// </summary>
        [SerializeField]
        private float _fadeOutKingTime = 1.5f;
        /// <summary>
        /// Elapsed time while changing color
        /// </summary>
        private float _elapsedTime;

        /// <summary>
        /// Is turn off fog after finish fade out
        /// </summary>
        private bool _isNeedTurnOff;

        /// <summary>
        /// Current state color type
        /// </summary>
        private FogState _currentState;

        /// <summary>
        /// Next state color type
        /// </summary>
        private FogState _nextState;

        /// <summary>
        /// Flag: changing color state
        /// </summary>
        bool _isChangeColor;

        /// <summary>
        /// Ссылка на трансформ объекта
        /// </summary>
        Transform _transform;
        
        /// <summary>
        /// Инкапсулированная ссылка на уровень
        /// </summary>
        Level _level;

        /// <summary>
        /// Инкапсулированная ссылка на трансформ
        /// </summary>
        public Transform Transform => _transform ?? (_transform = transform);

        /// <summary>
        /// Возвращает текущие пар-ры партиклов для фона и дыма
        /// </summary>
        private ParticleSystemRenderer ParticleSystemRenderer => !IsKingFog ? _defaulParticles : _kingParticles;

        /// <summary>
        /// Возвращает значение "fade in time" для текущих партиклов
        /// </summary>
        private float FadeInTime => !IsKingFog ? _fadeInDefaultTime : _fadeInKingTime;

        /// <summary>
        /// Возвращает значение "fade out time" для текущих партиклов
        /// </summary>
        private float FadeOutTime => !IsKingFog ? _fadeOutDefaultTime : _fadeOutKingTime;

        /// <summary>
        /// Box collider component
        /// </summary>
        BoxCollider _boxCollider;
        public BoxCollider BoxCollider => _boxCollider ?? (_boxCollider = GetComponent<BoxCollider>());

        /// <summary>
        /// Описывает состояние
        /// </summary>
        [System.Serializable]
        class FogState
        {
            public bool IsFadeIn;
            public Color CurrentColor;
            public Color TargetColor;
            public float Time;
            public float Delay;
        }

        /// <summary>
        /// Default fog with no timer. It stays until a ball enters or Inactivate is called.
        /// </summary>
        public void Activate()
        {
            IsKingFog = false;
            BoxCollider.enabled = true;
            _isPlay = false;
            _isNeedTurnOff = false;
            _playTime = 0;
            FadeIn();
        }

        /// <summary>
        /// Активация канала Fog'а
        /// </summary>
        public void Activate(float time)
        {
            // Must be set before FadeIn, which reads the colour and duration of the particle set
            // this flag selects.
            IsKingFog = true;
            BoxCollider.enabled = true;
            _isPlay = true;
            _isNeedTurnOff = false;
            // Counts down only during the Game phase while the level is not paused.
            _playTime = time;
            FadeIn();
        }

        /// <summary>
        /// Деактивация канала Fog'а
        /// </summary>
        public void Inactivate()
        {
            // Cleared first so FadeOut always replaces the running state, even a fade-out, and
            // uses 0.5 seconds.
            _currentState = null;
            BoxCollider.enabled = false;
            _isPlay = false;
            _isNeedTurnOff = true;
            FadeOut(0.5f);
        }
        /// <summary>
        /// Деактивация канала Fog'а
        /// </summary>
        public void Inactivate(float time)
        {
            // A fade-out that is already running keeps its own duration.
            BoxCollider.enabled = false;
            _isPlay = false;
            _isNeedTurnOff = true;
            FadeOut(time);
        }

        /// <summary>
        /// Fade in color
        /// </summary>
        void FadeIn()
        {
            // Init and a finished turn-off deactivate the object, and Update only runs while it is
            // active.
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            // Only alpha changes; RGB is kept. material returns this renderer's own material
            // instance.
            var colorTarget = ParticleSystemRenderer.material.color;
            colorTarget.a = 1;

            // A fade-in waits 0.5 seconds before it starts to lerp.
            FogState state = new FogState
            {
                IsFadeIn = true,
                CurrentColor = ParticleSystemRenderer.material.color,
                TargetColor = colorTarget,
                Delay = 0.5f,
                Time = FadeInTime
            };

            // A running transition is not interrupted; the fade-in is queued and replaces any
            // state already queued.
            if (_currentState == null)
            {
                _elapsedTime = 0;
                _currentState = state;
                _isChangeColor = true;
            }
            else
            {
                _nextState = state;
                _isChangeColor = true;
            }
        }

        /// <summary>
        /// Fade out color
        /// </summary>
        void FadeOut(float time)
        {
            var colorTarget = ParticleSystemRenderer.material.color;
            colorTarget.a = 0;

            FogState state = new FogState
            {
                IsFadeIn = false,
                CurrentColor = ParticleSystemRenderer.material.color,
                TargetColor = colorTarget,
                Delay = 0,
                Time = time
            };

            // A fade-out interrupts a fade-in at once. During a running fade-out, only the queued
            // fade-in is dropped.
            if (_currentState == null || _currentState.IsFadeIn)
            {
                _elapsedTime = 0;
                _currentState = state;
                _nextState = null;
                _isChangeColor = true;
            }
            else
            {
                _nextState = null;
            }
        }

        /// <summary>
        /// The ball entering clears the fog, and leaving brings it back.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (!other.gameObject.CompareTag("Ball")) return;
            FadeOut(FadeOutTime);
        }

        private void OnTriggerExit(Collider other)
        {
            if (!other.gameObject.CompareTag("Ball")) return;
            FadeIn();
        }

        /// <summary>
        /// Must run before a timed fog's Update, which reads _level.
        /// </summary>
        public void Init(Level level)
        {
            gameObject.SetActive(false);
            _level = level;
        }

        private void Update()
        {
            if (_isChangeColor)
            {
                
                if (_currentState.Delay > 0)
                    _currentState.Delay -= Time.deltaTime;
                else
                {
                    // Example: Time 1.5 with 0.75 s elapsed gives the halfway colour. A zero Time
                    // skips straight to the target.
                    if (_elapsedTime < _currentState.Time)
                    {
                        _elapsedTime += Time.deltaTime;
                        ParticleSystemRenderer.material.color = Color.Lerp(_currentState.CurrentColor, _currentState.TargetColor, _elapsedTime / _currentState.Time);
                    }
                    else
                    {
                        ParticleSystemRenderer.material.color = _currentState.TargetColor;
                        
                        // A pending turn-off discards queued fade-ins so the object can be
                        // disabled.
                        if (_nextState != null && !_isNeedTurnOff)
                        {
                            // The queued state captured its colour when it was queued; starting
                            // from the reached target avoids a jump.
                            _nextState.CurrentColor = _currentState.TargetColor;
                            _elapsedTime = 0;
                            _currentState = _nextState;
                            _nextState = null;
                            _isChangeColor = true;
                        }
                        else
                        {
                            _elapsedTime = 0;
                            _currentState = null;
                            _nextState = null;
                            _isChangeColor = false;

                            if (_isNeedTurnOff)
                            {
                                _isNeedTurnOff = false;
                                gameObject.SetActive(false);
                            }
                        }

                    }
                }
            }

            if (_isPlay && _level.LevelPhase == Welvalin.Level.Scenes.Scripts.Enums.LevelPhase.Game && !_level.Paused)
            {
                _playTime -= Time.deltaTime;
                if (_playTime <= 0)
                {
                    // State is cleared so FadeOut starts immediately instead of waiting for a
                    // running fade.
                    _elapsedTime = 0;
                    _currentState = null;
                    _nextState = null;
                    _isPlay = false;
                    FadeOut(FadeOutTime);
                    _isNeedTurnOff = true;
                    BoxCollider.enabled = false;
                }
            }
        }
    }
}
