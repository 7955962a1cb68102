/*
 * Shows the armor particles only while the linked brick has a positive ArmorValue. The container
 * is hidden on enable, set from the brick's config each time the brick appears, and hidden again
 * when the brick is destroyed. Event subscriptions exist only between OnEnable and OnDisable.
 */
using UnityEngine;

namespace Welvalin.Bricks.BrickView
{
    public class ArmorSkillView : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem _radiusParticleSystem;

        [SerializeField]
        private Transform _particlesContainer;

        [SerializeField]
        private Brick _brick;

        private void OnEnable()
        {
            _particlesContainer.gameObject.SetActive(false);
            _brick.OnAppearance += BrickOnAppearance;
            _brick.OnDestroing += BrickOnDestroy;
        }

        private void OnDisable()
        {
            _brick.OnAppearance -= BrickOnAppearance;
            _brick.OnDestroing -= BrickOnDestroy;
        }

        private void BrickOnAppearance()
        {
            _particlesContainer.gameObject.SetActive(_brick.BrickConfig.ArmorValue > 0);
        }

        private void BrickOnDestroy()
        {
            _particlesContainer.gameObject.SetActive(false);
        }
    }
}
