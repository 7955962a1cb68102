using Welvalin.Bricks.BrickSkills;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Shared.Library;
using UnityEngine;

namespace Paddle
{
    public class PaddleCollider : MonoBehaviour
    {
        public QAction OnHitBySkill = new QAction();

        private BoxCollider _boxCollider;
        private Welvalin.Arkanoid.Level _level;

        public BoxCollider BoxCollider => _boxCollider ?? (_boxCollider = GetComponent<BoxCollider>());

        private Welvalin.Arkanoid.Level Level => _level ?? (_level = FindObjectOfType<Welvalin.Arkanoid.Level>());

        public void Show()
        {
            BoxCollider.enabled = true;
        }

        public void Hide()
        {
            BoxCollider.enabled = false;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponentInParent<SuperHit>() != null)
            {
                OnHitBySkill.Invoke();
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            var ball = collision.gameObject.GetComponent<Ball>();
            if (ball != null && Level.Paddle.SetBall(ball))
            {
                ball.Sleeping = true;
                Level.Paddle.StickyPaddleFlash = true;
            }
        }

        private void OnCollisionExit(Collision collision)
        {
            var ball = collision.gameObject.GetComponent<Ball>();
            if (ball == null)
            {
                return;
            }

            Level.Paddle.HandleCollisionExit(ball);
            Level.LevelStatistic.OnBallHitsPaddle();
        }
    }
}
