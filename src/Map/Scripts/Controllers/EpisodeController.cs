/*
 * Backs one episode pin on the map: tapping it loads the episode through the game's SceneManager
 * when MapManager reports it playable, and otherwise plays the Tap animation. On Start it tells
 * the music controller the level ended, and it shows the lock icon when the episode can't be
 * loaded.
 */
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;
using Welvalin.Music;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Map.Scripts.Controllers
{
    public class EpisodeController : MonoBehaviour
    {
        /// <summary>
        /// The episode id passed to the MapManager checks and to SceneManager.LoadEpisode.
        /// </summary>
        [SerializeField] private int _id;
        [SerializeField] private Animator _tapAnimator;
        [SerializeField] private GameObject _lockIcon;
        [SerializeField] private Transform _popupAnchor;

        private bool _animationIsPlaying;

        public int Id => _id;

        public Animator TapAnimator => _tapAnimator;
        public Transform PopupAnchor => _popupAnchor;

        public void Load()
        {
            SceneManager.LoadEpisode(_id);
        }

        public void OnPinClick()
        {
            if (CanLoad())
            {
                Load();
                return;
            }

            _tapAnimator.SetTrigger("Tap");
        }

        public bool CanLoad()
        {
            return Shared.Scripts.Game.MapManager.IsPlayable(Id);
        }

        public bool IsComingSoon()
        {
            return Shared.Scripts.Game.MapManager.IsComingSoon(Id);
        }

        private void Start()
        {
            MonoSingleton<MusicController>.Instance.LevelEnd();
            _lockIcon.SetActive(!CanLoad());
        }
    }
}
