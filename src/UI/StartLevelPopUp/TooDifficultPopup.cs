using FMODUnity;
using Welvalin.App.Advertising;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Map.Houses.Models;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.StartLevelPopUp
{
    public class TooDifficultPopup : ModalPanel
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _playButton;
        [SerializeField] private AdvButtonSimple _skipButton;

        private HouseModel _house;

        public void Init(HouseModel house)
        {
            _house = house;

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                Close(false);
            });

            _playButton.onClick.RemoveAllListeners();
            _playButton.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                Close();
                StartLevelModal.Open(_house);
            });

            _skipButton.Init(() =>
            {
                Game.AdvertisingManager.ShowVideoOnEpisode(new AdvCallbacks
                {
                    OnSuccessShowed = SkipLevel,
                    OnFailed = _skipButton.InitNotAvailable
                }, EpisodeAdvPlacement.SkipLevel);
            });
        }

        private void SkipLevel()
        {
            Close();
            MessagingSystem.Instance.EnqueueMessage(new LevelCompleteMessage(_house.Settings.Id, 0));
        }
    }
}
