/*
 * Short destruction effect for a brick. Show applies the brick's configured color to the skin and,
 * through the destroy color, to the particles' start color. It then activates the object and hides
 * it again one second later through a coroutine.
 */
using System.Collections;
using Welvalin.UI.Arkanoid.Bricks;
using UnityEngine;

namespace Welvalin.Bricks.DestroyBrick
{
    public class DestroyBrick : MonoBehaviour
    {
        [SerializeField]
        private ColoredSkin _coloredSkin;

        [SerializeField]
        private ParticleSystem _boxToSpereParticles;

        [SerializeField]
        private BrickColorSettings _brickColorSettings;

        public virtual void Show(Brick brick)
        {
            var color = brick.BrickConfig.BrickColor;
            _coloredSkin.SetColor(color);

            var main = _boxToSpereParticles.main;
            main.startColor = new ParticleSystem.MinMaxGradient(_brickColorSettings.GetDestroyColorByName(color));

            // Activation has to come first, because Unity cannot start a coroutine on an inactive
            // object.
            gameObject.SetActive(true);
            StartCoroutine(WaitAndHide(1f));
        }

        private IEnumerator WaitAndHide(float waitForSeconds)
        {
            yield return new WaitForSeconds(waitForSeconds);
            gameObject.SetActive(false);
        }
    }
}
