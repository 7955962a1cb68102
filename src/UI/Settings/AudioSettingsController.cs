/*
 * Connects the music and effects toggle buttons to MusicController: each click plays the click
 * sound, flips the matching setting, redraws that button's icon from the stored state and
 * refreshes the audio snapshot.
 */
using UnityEngine;

namespace Welvalin.UI.Settings
{
    using Music;

    public class AudioSettingsController : MonoBehaviour
    {
        [SerializeField] private AudioButtonView _musicToggleButton;
        [SerializeField] private AudioButtonView _effectsToggleButton;

        /// <summary>
        /// Listeners are cleared before adding so re-enabling does not stack handlers; icons and
        /// snapshot are then synced to the current settings whenever the panel appears.
        /// </summary>
        private void OnEnable()
        {
            _musicToggleButton.Button.onClick.RemoveAllListeners();
            _musicToggleButton.Button.onClick.AddListener(MusicButtonClickHandler);

            _effectsToggleButton.Button.onClick.RemoveAllListeners();
            _effectsToggleButton.Button.onClick.AddListener(EffectsButtonClickHandler);
            _musicToggleButton.UpdateView(MusicController.IsMusicOn());
            _effectsToggleButton.UpdateView(MusicController.IsEffectsOn());
            UpdateMusicSettings();
        }

        private void UpdateMusicSettings()
        {
            MusicController.Instance.UpdateSnapshot();
        }

        private void MusicButtonClickHandler()
        {
            MusicController.PlayButtonClickedSound();
            // The icon reads the state back after toggling rather than inverting it locally.
            MusicController.ToggleMusic();
            _musicToggleButton.UpdateView(MusicController.IsMusicOn());
            UpdateMusicSettings();
        }

        private void EffectsButtonClickHandler()
        {
            MusicController.PlayButtonClickedSound();
            MusicController.ToggleEffects();
            _effectsToggleButton.UpdateView(MusicController.IsEffectsOn());
            UpdateMusicSettings();
        }
    }
}
