using System.Collections;
using Welvalin.Balls.Enums;
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Level.Balls.Scripts
{
    public class ClashBall : MonoBehaviour
    {
        [SerializeField] private BallCategory _ballCategory;
        [SerializeField] private float _lifeTime = 0.5f;

        public QAction<ClashBall> OnDestroyed = new QAction<ClashBall>();

        public BallCategory BallCategory => _ballCategory;

        public void SetLocation(Vector3 position)
        {
            transform.position = position;
            StartCoroutine(WaitAndDestroy());
        }

        private IEnumerator WaitAndDestroy()
        {
            yield return new WaitForSeconds(_lifeTime);
            OnDestroyed.Invoke(this);
        }
    }
}
