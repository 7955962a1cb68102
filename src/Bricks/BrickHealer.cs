/*
 * Heals nearby bricks on behalf of the healer brick given to Init, which must run before Heal.
 * Heal turns on a start effect and collects the other Level bricks within the config HealRadius.
 * It schedules a Heal on each non-healer, with a delay that grows with distance. It then hides the
 * effect after HealDelay and plays the healing sound. With no bricks in range, the effect is
 * hidden at once and no sound plays.
 */
using System.Collections.Generic;
using FMODUnity;
using Welvalin.Managers;
using UnityEngine;

namespace Welvalin.Bricks
{
    public class BrickHealer : MonoBehaviour
    {
        private const string SoundEffect = "event:/Bricks/brick2_healing";
        [SerializeField] private Transform _startHealEffectTransform;

        private Brick _brick;

        public void Init(Brick brick)
        {
            _brick = brick;
        }

        public void Heal()
        {
            _startHealEffectTransform.gameObject.SetActive(true);
            var bricks = BricksInRadius();

            if (bricks.Length == 0)
            {
                _startHealEffectTransform.gameObject.SetActive(false);
                return;
            }

            for (int i = 0; i < bricks.Length; i++)
            {
                if (bricks[i].IsHealer())
                {
                    continue;
                }

                var distance = bricks[i].GetDistanceTo(_brick.Transform.position);
                // The delay reduces to HealDelay × distance / HealRadius. With HealDelay 2 and
                // radius 4, a brick 1 unit away heals after 0.5 s and one at the edge after 2 s.
                var healDelay = _brick.BrickConfig.HealDelay *
                                (1 - ((_brick.BrickConfig.HealRadius - distance) /
                                      _brick.BrickConfig.HealRadius));
                bricks[i].Heal(_brick.BrickConfig.HealAmount, healDelay);
            }

            System.Action action = () =>
            {
                _startHealEffectTransform.gameObject.SetActive(false);
            };

            CoroutineManager.RunWithDelay(action, _brick.BrickConfig.HealDelay);

            RuntimeManager.PlayOneShot(SoundEffect);
        }

        private void Start()
        {
            _startHealEffectTransform.gameObject.SetActive(false);
        }

        private Brick[] BricksInRadius()
        {
            var bricks = new List<Brick>();

            foreach (Brick brick in _brick.Level.GetBricks())
            {
                // The healer excludes itself by GameObject. The range check is inclusive and
                // measured between world positions.
                if (brick.gameObject != _brick.gameObject &&
                    brick.GetDistanceTo(_brick.Transform.position) <= _brick.BrickConfig.HealRadius)
                {
                    bricks.Add(brick);
                }
            }

            return bricks.ToArray();
        }
    }
}
