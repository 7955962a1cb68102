/*
 * Builds and plays the end-of-level modal for a win or a loss. Init sets up the state that
 * OnOpened and OnDisable rely on: star fill before and after the level, the win or lose panel, the
 * matching FMOD music, an animated character, the stored level reward, and the share, replay and
 * advert buttons. OnOpened then plays the win animations, and the rewarded advert can double the
 * stored reward. Close returns to the current episode, while OnDisable destroys the character and
 * stops the music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using I2.Loc;
using Welvalin.App.NativeSharing;
using Welvalin.App.NativeSharing.Messages;
using Welvalin.Arkanoid;
using Welvalin.Music;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.UI.StartsProgressBar;
using TMPro;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;
using Welvalin.App.Advertising;
using Welvalin.Arkanoid.Replay;
using Welvalin.Services.DevToDevStatistic;

namespace Welvalin.EndLevelPanel
{
    public class EndLevelPanel : ModalPanel
    {
        private const string OnNewPoints = "OnNewPoints";
        /// <summary>
        /// Filled with the combo manager's MaxLevel plus one, so a MaxLevel of 2 shows 3.
        /// </summary>
        private const string ComboLevelTemplate = "<voffset=0.2em><size=50%>x</size></voffset>{0}";

        private const string ComboLevelRotateClipName = "ComboToScores_Rotate";

        public const string MedalScaleEvent = "event:/UI/End_level_panel/combo_badge_bubble";

        private static readonly int AddScoresTrigger = Animator.StringToHash("AddScores");

        [SerializeField] [EventRef] 
        private string _winEvent;
        [SerializeField] [EventRef]
        private string _failEvent;
        [SerializeField] private GameObject _winPanel;
        [SerializeField] private TextMeshProUGUI _levelNumberWinText;
        [SerializeField] private StarsProgressBar _progressBar;
        [SerializeField] private Transform _ballContainer;
        [SerializeField] private Transform _loockTarget;
        [SerializeField] private Button _shareWinVideoButton;
        [SerializeField] private RewardTemplateController _rewardTemplateController;
        [SerializeField] private AdvButtonSimple _advButton;
        [SerializeField] private Button _takeRewardButton;
        [SerializeField] private TextMeshProUGUI _comboLevel;
        [SerializeField] private Animator _comboLevelAnimator;
        [SerializeField] private Button _nativeShareButton;
        [SerializeField] private GameObject _losePanel;
        [SerializeField] private Transform _kingContainer;
        [SerializeField] private Button _shareLooseVideoButton;
        [SerializeField] private Button _exitButton;


        private BallAnimation _ballAnimation;
        private GameObject _brickKing;
        private Welvalin.Arkanoid.Level _level;
        private GameObject _curentAnimatedItem;
        private int _points;
        /// <summary>
        /// Star fill amounts before and after this level's points; they are compared to detect a
        /// new record and animated by the progress bar.
        /// </summary>
        private float[] _oldPoints;
        private float[] _newPoints;
        private EventInstance _musicEv;
        private ReplayController _replayController;
        /// <summary>
        /// Set once a replay preview was shown, so OnDisable knows to pause and resume FMOD.
        /// </summary>
        private bool _isPreviewReplayButtonClicked;

        /// <summary>
        /// Found in the scene on first use and cached.
        /// </summary>
        private Welvalin.Arkanoid.Level Level => _level ?? (_level = FindObjectOfType<Welvalin.Arkanoid.Level>());

        private ReplayController ReplayController =>
            _replayController ?? (_replayController = FindObjectOfType<ReplayController>());

        public void Init(bool isWin)
        {
            _points = Level.TotalPoints;

            // Points the house had before this level, clamped at zero. With 1200 house points and
            // 500 scored now it is 700; with 1500 scored it would be 0.
            var previosPoints = Level.HouseModel.Points - _points;

            if (previosPoints < 0)
            {
                previosPoints = 0;
            }

            _oldPoints = Level.HouseModel.StarFillAmountByPoints(previosPoints);
            _newPoints = Level.HouseModel.StarFillAmountByPoints(Level.HouseModel.Points);
            // The combo badge and star bar exist only on the win panel, and the bar starts at the
            // old fill so OnOpened can animate it up to the new fill.
            _comboLevelAnimator.gameObject.SetActive(isWin);
            _progressBar.gameObject.SetActive(isWin);
            if (isWin)
            {
                _progressBar.SetCurrentValue(_oldPoints);
            }

            _winPanel.SetActive(isWin);
            _losePanel.SetActive(!isWin);

            _exitButton.onClick.RemoveAllListeners();
            _exitButton.onClick.AddListener(OnCloseButtonClick);

            _levelNumberWinText.text = Game.SceneManager.CurrentLevelId.ToString();

            ManageReplayPreviewButton(isWin);

            if (isWin)
            {
                var isNewRecord = false;
                // Any star whose fill changed by more than 0.01 counts as a new record, which sets
                // the OnNewPoints music parameter to 1.
                for (var i = 0; i < _oldPoints.Length; i++)
                {
                    if (System.Math.Abs(_oldPoints[i] - _newPoints[i]) > 0.01f)
                    {
                        isNewRecord = true;
                        break;
                    }
                }

                _musicEv = RuntimeManager.CreateInstance(_winEvent);
                _musicEv.setParameterValue(OnNewPoints, !isNewRecord ? 0f : 1f);
                _musicEv.start();

                _comboLevel.text = string.Format(ComboLevelTemplate, Level.ComboManager.MaxLevel + 1);
                _ballAnimation = Level.PrefabFactory.GetEndLevelPanelSimpleBall();
                _ballAnimation.UpdateState(BallAnimationState.Win);
                _curentAnimatedItem = _ballAnimation.gameObject;

                // The ball from the prefab factory is reparented into the panel, and its local
                // transform is reset so it sits at the container's origin.
                var transf = _ballAnimation.transform;
                transf.SetParent(_ballContainer);
                transf.localScale = Vector3.one;
                transf.localPosition = Vector3.zero;
                transf.localRotation = Quaternion.Euler(Vector3.zero);
                _ballAnimation.SetTargetObjectForLooking(_loockTarget);

                // Existing listeners are removed first so calling Init again does not stack click
                // handlers.
                _takeRewardButton.onClick.RemoveAllListeners();
                _takeRewardButton.onClick.AddListener(OnTakeRewardButtonClick);

                // The reward is recorded only when some resource was collected, and only positive
                // amounts go into it, tagged with the current level Id. BoostReward later doubles
                // this same stored reward.
                if (Level.CollectedResources != null
                    && Level.CollectedResources.Values.Any(v => v > 0))
                {
                    _rewardTemplateController.Init(Level.CollectedResources, Level.Consumable);

                    var nextRw = new RewardToTake();
                    var rws = new List<Reward>();

                    foreach (var kv in Level.CollectedResources)
                    {
                        if (kv.Value > 0)
                        {
                            rws.Add(new Reward()
                            {
                                Value = Level.CollectedResources[kv.Key],
                                ResourceType = kv.Key
                            });
                        }
                    }
                    nextRw.LevelId = Game.SceneManager.CurrentLevelId;
                    nextRw.Rewards = rws.ToArray();
                    Player.SetNextReward(nextRw);
                }

                InitNativeShareButton();
                InitAdvButton();
            }
            else
            {
                // On a loss, the lose music and the king character replace the ball, and no
                // reward, native share or advert button is set up.
                MonoSingleton<MusicController>.Instance.Lose();
                _musicEv = RuntimeManager.CreateInstance(_failEvent);
                _musicEv.start();
                _curentAnimatedItem = Level.PrefabFactory.GetEndLevelPanelKing();
                var transf = _curentAnimatedItem.transform;
                transf.SetParent(_kingContainer);
                transf.localScale = Vector3.one;
                transf.localPosition = Vector3.zero;
                transf.localRotation = Quaternion.Euler(Vector3.zero);
            }
        }

        /// <summary>
        /// Announces that the reward was taken before closing, and closing also loads the episode.
        /// </summary>
        private void OnTakeRewardButtonClick()
        {
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new RewardTakenFromLevelComplete());
            Close();
        }

        /// <summary>
        /// The native share button appears only when the house model reports it has been won only
        /// once.
        /// </summary>
        private void InitNativeShareButton()
        {
            if (!Level.HouseModel.IsWonOnlyOnce())
            {
                _nativeShareButton.gameObject.SetActive(false);
                return;
            }

            _nativeShareButton.gameObject.SetActive(true);
            _nativeShareButton.onClick.RemoveAllListeners();
            _nativeShareButton.onClick.AddListener(() =>
            {
                MonoSingleton<NativeSharingManager>.Instance.Share(
                    new LevelCompletedFirstTimeMessage(Level.HouseModel));
            });
        }

        /// <summary>
        /// The advert button shows only if the placement is enabled for the episode and the level
        /// has been completed exactly once. When the advert limit is exceeded and a wait remains,
        /// the button gets a countdown source and this method as its callback. Otherwise a
        /// successful view doubles the reward and a failure marks the button unavailable.
        /// </summary>
        private void InitAdvButton()
        {
            var isAdvButtonActive = Game.AdvertisingManager.IsPlacementEnabledOnEpisode(EpisodeAdvPlacement.DoubleLevelReward)
                                    && Level.HouseModel.TimesCompleted == 1;

            _advButton.gameObject.SetActive(isAdvButtonActive);

            if (!isAdvButtonActive)
            {
                return;
            }

            if (Game.AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.DoubleLevelReward)
                && Game.AdvertisingManager.GetTimeToNextFreeAdvOnEpisode(EpisodeAdvPlacement.DoubleLevelReward) > 0)
            {
                _advButton.InitLimitExceeded(() =>
                    {
                        return Game.AdvertisingManager.GetTimeToNextFreeAdvOnEpisode(EpisodeAdvPlacement
                            .DoubleLevelReward);
                    },
                    InitAdvButton);
                return;
            }

            var callbacks = new AdvCallbacks()
            {
                OnSuccessShowed = BoostReward,
                OnFailed = () =>
                {
                    _advButton.InitNotAvailable();
                },
            };

            _advButton.Init(() => { Game.AdvertisingManager.ShowVideoOnEpisode(callbacks, EpisodeAdvPlacement.DoubleLevelReward); },
                ScriptLocalization.Main.modal_end_level_double_bonus);
        }

        /// <summary>
        /// Doubles each collected resource, iterating over a copy of the keys so the dictionary can
        /// be written meanwhile, then refreshes and replays the reward display. It then doubles the
        /// pending reward stored by Init so both agree; 30 wood becomes 60 in each.
        /// </summary>
        private void BoostReward()
        {
            _advButton.gameObject.SetActive(false);
            foreach (var rt in Level.CollectedResources.Keys.ToArray())
            {
                Level.CollectedResources[rt] *= 2;
            }

            _rewardTemplateController.Init(Level.CollectedResources, Level.Consumable);
            _rewardTemplateController.PlayAnimation();
            
            foreach (var reward in Player.GetNextReward().Rewards)
            {
                reward.Value *= 2;
            }
        }

        /// <summary>
        /// The click sound and the music change come before the base close, and the episode load
        /// comes last.
        /// </summary>
        public override void Close(bool isSuccessClose = true)
        {
            RuntimeManager.PlayOneShot(ButtonClickEvent);
            MonoSingleton<MusicController>.Instance.ExitFromArkanoid();
            base.Close(isSuccessClose);
            Game.SceneManager.LoadEpisode(Game.SceneManager.CurrentEpisodeId);
        }

        private void OnCloseButtonClick()
        {
            Close();
            MonoSingleton<DevToDevController>.Instance.SendNpe_FirstLoose();
        }
        
        /// <summary>
        /// Only the win panel animates: the bar fills from base points to the new star fill, the
        /// rewards count up, and the combo coroutine adds the rest.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            if (!_winPanel.activeSelf)
            {
                return;
            }
            _progressBar.SetCollectedValue(_newPoints, Level.Points);
            _rewardTemplateController.PlayAnimation();
            StartCoroutine(PlayAddScoreFromCombo());
        }

        /// <summary>
        /// Waits for the combo badge rotate clip to finish, then animates the combo bonus on top of
        /// the base points; 400 base points and 520 total add 120.
        /// </summary>
        private IEnumerator PlayAddScoreFromCombo()
        {
            yield return new WaitForSeconds(_comboLevelAnimator.ClipLength(ComboLevelRotateClipName));
            _progressBar.PlayComboPointsAnimation(Level.Points, Level.TotalPoints - Level.Points);
            _comboLevelAnimator.SetTrigger(AddScoresTrigger);
            RuntimeManager.PlayOneShot(MedalScaleEvent);
        }

        /// <summary>
        /// Cleans up what Init created. The character object is destroyed, and the music instance
        /// is stopped with fadeout if still playing and then released; an instance that was never
        /// created is skipped.
        /// </summary>
        private void OnDisable()
        {
            if (_curentAnimatedItem != null)
            {
                Destroy(_curentAnimatedItem);
            }
            
            // After a replay preview, FMOD is paused and resumed to restore its sound output.
            if (_isPreviewReplayButtonClicked)
            {
                FixFmodSound();
            }

            if (!_musicEv.isValid())
            {
                return;
            }

            _musicEv.getPlaybackState(out var ps);
            if (ps == PLAYBACK_STATE.PLAYING)
            {
                _musicEv.stop(STOP_MODE.ALLOWFADEOUT);
            }
            _musicEv.release();
        }

        private void FixFmodSound()
        {
            // https://answers.unity.com/questions/1219021/audio-disappears-when-app-is-re-opened-from-recent.html
            SimulateFmodOnApplicationPause(true);
            SimulateFmodOnApplicationPause(false);
        }

        /// <summary>
        /// Pauses all events and suspends the low-level mixer on true, and resumes both on false;
        /// it does nothing without a valid studio system.
        /// </summary>
        private void SimulateFmodOnApplicationPause(bool pauseStatus)
        {
            var system = RuntimeManager.StudioSystem;
            if (!system.isValid())
            {
                return;
            }

            if (RuntimeManager.StudioSystem.isValid())
            {
                RuntimeManager.PauseAllEvents(pauseStatus);

                if (pauseStatus)
                {
                    RuntimeManager.LowlevelSystem.mixerSuspend();
                }
                else
                {
                    RuntimeManager.LowlevelSystem.mixerResume();
                }
            }
        }

        /// <summary>
        /// Only a successful ShowRecorded marks the preview as played and hides the button, so a
        /// failed attempt leaves it clickable.
        /// </summary>
        private void PlayReplayButtonClickHandler(Button button)
        {
            if (!ReplayController.ReplayManager.ShowRecorded())
            {
                return;
            }
            
            _isPreviewReplayButtonClicked = true;
            button.gameObject.SetActive(false);
        }

        /// <summary>
        /// Without replay support or an active recording, the share-video button for this outcome
        /// is hidden. Otherwise recording stops here at level end, and the button for this outcome
        /// starts the preview.
        /// </summary>
        private void ManageReplayPreviewButton(bool isWin)
        {
            if (!ReplayController.ReplayManager.IsSupported() || !ReplayController.ReplayManager.IsRecording())
            {
                if (isWin)
                {
                    _shareWinVideoButton.gameObject.SetActive(false);
                }
                else
                {
                    _shareLooseVideoButton.gameObject.SetActive(false);
                }

                return;
            }

            ReplayController.ReplayManager.StopRecording();
            if (isWin)
            {
                _shareWinVideoButton.gameObject.SetActive(true);
                _shareWinVideoButton.onClick.RemoveAllListeners();
                _shareWinVideoButton.onClick.AddListener(() => { PlayReplayButtonClickHandler(_shareWinVideoButton); });
            }
            else
            {
                _shareLooseVideoButton.gameObject.SetActive(true);
                _shareLooseVideoButton.onClick.RemoveAllListeners();
                _shareLooseVideoButton.onClick.AddListener(() =>
                {
                    PlayReplayButtonClickHandler(_shareLooseVideoButton);
                });
            }
        }
    }
}
