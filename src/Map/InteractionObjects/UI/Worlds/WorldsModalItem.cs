/*
 * Drives one episode entry in the worlds modal, showing it as locked, coming soon or playable, and
 * either closing the modal or loading that episode on click.
 */
using FMODUnity;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI.Worlds
{
    public class WorldsModalItem : MonoBehaviour
    {
        [SerializeField] private WorldsModal _modal;
        [SerializeField] private int _episodeId;
        [SerializeField] private Transform _lock;
        [SerializeField] private Transform _soon;
        [SerializeField] private Button _button;

        public void Init()
        {
            var isActive = MapManager.IsPlayable(_episodeId);
            var isSoon = MapManager.IsComingSoon(_episodeId);

            // The lock appears only when the episode is neither playable nor coming soon, so
            // "soon" overrides the lock.
            _lock.gameObject.SetActive(!isActive && !isSoon);
            _soon.gameObject.SetActive(isSoon);
            // Only playable episodes can be clicked.
            _button.interactable = isActive;

            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot("event:/UI/button_press");
                // The handler removes itself so repeated clicks cannot start a second load.
                _button.onClick.RemoveAllListeners();

                // Choosing the episode already loaded just closes the modal instead of reloading
                // the scene.
                if (_episodeId == Shared.Scripts.Game.SceneManager.GetEpisodeIdByCurrentSceneName())
                {
                    _modal.Close(true);
                }
                else
                {
                    Shared.Scripts.Game.SceneManager.LoadEpisode(_episodeId);
                }
            });
        }
    }
}
