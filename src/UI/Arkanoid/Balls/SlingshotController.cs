using System.Collections;
using Lean.Touch;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Helpers;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Balls
{
    public class SlingshotController : MonoBehaviour
    {
        [SerializeField] private float _grabRadius = 2f;
        [SerializeField] private float _minPullLength = 0.5f;
        [SerializeField] private float _nextBallDelay = 1f;

        private Welvalin.Arkanoid.Level _level;
        private LeanFinger _finger;

        private Welvalin.Arkanoid.Level Level => _level ?? (_level = FindObjectOfType<Welvalin.Arkanoid.Level>());

        private void OnEnable()
        {
            Level.OnLevelPhaseChanged += LevelPhaseChanged;
            LeanTouch.OnFingerDown += FingerDown;
            LeanTouch.OnFingerUp += FingerUp;
        }

        private void OnDisable()
        {
            Level.OnLevelPhaseChanged -= LevelPhaseChanged;
            LeanTouch.OnFingerDown -= FingerDown;
            LeanTouch.OnFingerUp -= FingerUp;
        }

        private void LevelPhaseChanged(LevelPhase levelPhase)
        {
            if (levelPhase == LevelPhase.SelectBall)
            {
                Level.BallController.SelectFirstBall();
            }
            else if (levelPhase == LevelPhase.BallDied)
            {
                StartCoroutine(SelectNextBall());
            }
        }

        private IEnumerator SelectNextBall()
        {
            yield return new WaitForSeconds(_nextBallDelay);
            yield return new WaitWhile(() => Level.Paused);

            if (Level.LevelPhase == LevelPhase.BallDied)
            {
                Level.LevelPhase = LevelPhase.SelectBall;
            }
        }

        private void FingerDown(LeanFinger finger)
        {
            if (!finger.IsOverGui && CanLaunch() && TryGetPull(finger, out var pull) && pull.magnitude <= _grabRadius)
            {
                _finger = finger;
            }
        }

        private void FingerUp(LeanFinger finger)
        {
            if (finger != _finger)
            {
                return;
            }

            _finger = null;
            if (!CanLaunch() || !TryGetPull(finger, out var pull) || pull.magnitude < _minPullLength || pull.z <= 0f)
            {
                return;
            }

            Level.BallController.ClosePanel();
            Level.BallController.LaunchBallFromSlingshot(pull.normalized, Level.Balls[0].Position);
        }

        private bool CanLaunch()
        {
            return Level.LevelPhase == LevelPhase.SelectBall && !Level.Paused && Level.Balls.Count > 0;
        }

        private bool TryGetPull(LeanFinger finger, out Vector3 pull)
        {
            pull = Vector3.zero;
            if (!Physics.Raycast(finger.GetRay(), out var hit, Mathf.Infinity, TouchHelper.LayerMaskByName("Raycast")))
            {
                return false;
            }

            pull = Level.Balls[0].Position - hit.point;
            pull.y = 0f;
            return true;
        }
    }
}
