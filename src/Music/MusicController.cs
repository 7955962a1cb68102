/*
 * Drives the game's FMOD music: a main-music event and a separate arkanoid event that is swapped
 * in and out, plus a mixer snapshot picked from the player's saved music and effects switches.
 * Awake sets the RuntimeManager buffer settings, then Init creates both events with their
 * parameters at zero and applies the first snapshot. Gameplay calls switch between episode and
 * arkanoid music and set event parameters as flags. The static toggles only write PlayerPrefs, so
 * UpdateSnapshot must run afterwards for a change to be heard.
 */
using FMOD.Studio;
using FMODUnity;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using UnityEngine;
using AudioType = Welvalin.Shared.Scripts.Enums.AudioType;

namespace Welvalin.Music
{
    [RequireComponent(typeof(StudioListener))]
    public class MusicController : MonoSingleton<MusicController>
    {
        /// <summary>
        /// Parameter names on the FMOD events; the musical response to each lives in the FMOD
        /// project.
        /// </summary>
        private const string OnEpisode1 = "OnEpisode1";
        private const string OnWin = "OnWin";
        private const string OnLose = "OnLose";
        private const string OnStart = "OnStart";
        private const string OnBallLoose = "OnBallLoose";

        private EventInstance _musicEv;
        private EventInstance _arkanoidEv;

        /// <summary>
        /// Current mixer snapshot; UpdateSnapshot stops and releases it before creating a
        /// replacement.
        /// </summary>
        private EventInstance _snapshot;
        private EventInstance _prevSnapshot;

        /// <summary>
        /// Switch values seen when the snapshot was last chosen, so UpdateSnapshot can skip work
        /// when nothing changed.
        /// </summary>
        private bool _isMusicOn;
        private bool _isEffectsOn;

        private bool _initialized;

        private StudioListener _studioListener;

        #region configure links in Inspector

        [SerializeField]
        private uint _bufferLenght = 1024;

        [SerializeField]
        private int _buffersCount = 4;

        [SerializeField]
        [EventRef]
        private string _mainMusic = "event:/Music/Main";

        [SerializeField]
        [EventRef]
        private string _arkanoidMusic = "event:/Music/Arcanoid";

        [SerializeField]
        [EventRef]
        private string _allMusicSnapshot = "snapshot:/All Sounds";

        [SerializeField]
        [EventRef]
        private string _muteSnapshot = "snapshot:/All Off";

        [SerializeField]
        [EventRef]
        private string _musicSnapshot = "snapshot:/Music Only";

        [SerializeField]
        [EventRef]
        private string _effectsSnapshot = "snapshot:/Music Off";

        #endregion

        #region public Unity methods

        protected override void Awake()
        {
            // Assigned before base.Awake and Init, so they are in place before this class creates
            // its first event instance.
            RuntimeManager.BufferLenght = _bufferLenght;
            RuntimeManager.BuffersCount = _buffersCount;

            _isDontDestroyOnLoad = true;
            base.Awake();

            Init();
        }

        #endregion

        #region public lifecycle methods

        protected override void Init()
        {
            // Repeat calls do nothing, so the events are never created twice.
            if (_initialized)
                return;

            base.Init();

            _studioListener = GetComponent<StudioListener>();
            // A listener number of zero is replaced with 2.
            if (_studioListener.ListenerNumber == 0)
                _studioListener.ListenerNumber = 2;

            _musicEv = RuntimeManager.CreateInstance(_mainMusic);
            _arkanoidEv = RuntimeManager.CreateInstance(_arkanoidMusic);

            _musicEv.setParameterValue(OnEpisode1, 0);
            _musicEv.setParameterValue(OnWin, 0);
            _musicEv.setParameterValue(OnLose, 0);

            _arkanoidEv.setParameterValue(OnStart, 0);
            _arkanoidEv.setParameterValue(OnBallLoose, 0);
            _arkanoidEv.setParameterValue(OnWin, 0);
            _arkanoidEv.setParameterValue(OnBallLoose, 0);

            UpdateSnapshot();

            _initialized = true;
        }

        public void UpdateSnapshot()
        {
            // The _initialized check makes the first call from Init always pick a snapshot, even
            // though the cached flags start false.
            if (_isMusicOn == IsMusicOn() &&
                _isEffectsOn == IsEffectsOn() &&
                _initialized)
                return;

            // The old snapshot fades out and is released before the new one starts, so only one
            // snapshot is active at a time.
            if (_snapshot.isValid())
            {
                _snapshot.stop(STOP_MODE.ALLOWFADEOUT);
                _snapshot.release();
            }

            // The four branches cover every on/off combination. Example: music on and effects off
            // selects _musicSnapshot. On first run both keys are missing, both read as On, and
            // _allMusicSnapshot is chosen.
            if (!IsMusicOn() && !IsEffectsOn())
                _snapshot = RuntimeManager.CreateInstance(_muteSnapshot);
            else if (IsMusicOn() && IsEffectsOn())
                _snapshot = RuntimeManager.CreateInstance(_allMusicSnapshot);
            else if (IsMusicOn() && !IsEffectsOn())
                _snapshot = RuntimeManager.CreateInstance(_musicSnapshot);
            else if (!IsMusicOn() && IsEffectsOn())
                _snapshot = RuntimeManager.CreateInstance(_effectsSnapshot);

            _isMusicOn = IsMusicOn();
            _isEffectsOn = IsEffectsOn();

            if (_snapshot.isValid())
                _snapshot.start();
        }

        #endregion

        #region public methods

        /// <summary>
        /// The main music stops at once and its flags are reset before the arkanoid event takes
        /// over.
        /// </summary>
        public void EnterToArkanoid()
        {
            _musicEv.stop(STOP_MODE.IMMEDIATE);
            _musicEv.setParameterValue(OnEpisode1, 0);
            _musicEv.setParameterValue(OnWin, 0);
            _musicEv.setParameterValue(OnLose, 0);

            // The handle is invalid after ExitFromArkanoid clears it, so a fresh instance is
            // created here.
            if (!_arkanoidEv.isValid())
            {
                _arkanoidEv = RuntimeManager.CreateInstance(_arkanoidMusic);
                _musicEv.setParameterValue(OnEpisode1, 0);
                _musicEv.setParameterValue(OnWin, 0);
                _musicEv.setParameterValue(OnLose, 0);

                _arkanoidEv.setParameterValue(OnStart, 0);
                _arkanoidEv.setParameterValue(OnBallLoose, 0);
                _arkanoidEv.setParameterValue(OnWin, 0);
                _arkanoidEv.setParameterValue(OnBallLoose, 0);
            }

            PLAYBACK_STATE paused;
            _arkanoidEv.getPlaybackState(out paused);

            // If the event is already playing, it is stopped and started again, so the track
            // always restarts from the top.
            if (paused != PLAYBACK_STATE.PLAYING)
                _arkanoidEv.start();
            else
            {
                _arkanoidEv.stop(STOP_MODE.ALLOWFADEOUT);
                _arkanoidEv.start();
            }

            // All four arkanoid flags are cleared after start, so a round begins with no outcome
            // set.
            _arkanoidEv.setParameterValue(OnStart, 0);
            _arkanoidEv.setParameterValue(OnBallLoose, 0);
            _arkanoidEv.setParameterValue(OnWin, 0);
            _arkanoidEv.setParameterValue(OnLose, 0);
        }

        public void ExitFromArkanoid()
        {
            _arkanoidEv.stop(STOP_MODE.IMMEDIATE);
            _arkanoidEv.release();
            // Clearing the handle makes isValid false, which makes the next EnterToArkanoid create
            // a new instance.
            _arkanoidEv.clearHandle();

            _musicEv.setParameterValue(OnWin, 0);
            _musicEv.setParameterValue(OnLose, 0);
        }

        /// <summary>
        /// Starts the main music only if it is not already playing, so it continues without a
        /// restart, then fades out the arkanoid event if it is still active.
        /// </summary>
        public void EnterToEpisode()
        {
            PLAYBACK_STATE paused;

            _musicEv.getPlaybackState(out paused);
            if (paused != PLAYBACK_STATE.PLAYING)
                _musicEv.start();

            _arkanoidEv.getPlaybackState(out paused);
            if (paused != PLAYBACK_STATE.STOPPED)
                _arkanoidEv.stop(STOP_MODE.ALLOWFADEOUT);
        }

        /// <summary>
        /// OnBallStart, BallLoose, Win and Lose set one arkanoid flag to 1 and the others to 0,
        /// leaving one state active at a time.
        /// </summary>
        public void OnBallStart()
        {
            _arkanoidEv.setParameterValue(OnStart, 1);
            _arkanoidEv.setParameterValue(OnBallLoose, 0);
        }

        public void BallLoose()
        {
            _arkanoidEv.setParameterValue(OnStart, 0);
            _arkanoidEv.setParameterValue(OnBallLoose, 1);
        }

        public void Win()
        {
            _arkanoidEv.setParameterValue(OnStart, 0);
            _arkanoidEv.setParameterValue(OnBallLoose, 0);
            _arkanoidEv.setParameterValue(OnWin, 1);
            _arkanoidEv.setParameterValue(OnLose, 0);
        }

        public void Lose()
        {
            _arkanoidEv.setParameterValue(OnStart, 0);
            _arkanoidEv.setParameterValue(OnBallLoose, 0);
            _arkanoidEv.setParameterValue(OnWin, 0);
            _arkanoidEv.setParameterValue(OnLose, 1);
        }

        /// <summary>
        /// Clears the main music's outcome flags without stopping the event.
        /// </summary>
        public void LevelEnd()
        {
            _musicEv.setParameterValue(OnWin, 0);
            _musicEv.setParameterValue(OnLose, 0);
        }

        #endregion

        #region static methods

        #region public methods

        public static bool IsMusicOn()
        {
            return AudioMode.On == GetAudioMode(AudioType.Music);
        }

        public static bool IsEffectsOn()
        {
            return AudioMode.On == GetAudioMode(AudioType.Effects);
        }

        public static void ToggleMusic()
        {
            SaveAudioMode(AudioType.Music, IsMusicOn() ? AudioMode.Off : AudioMode.On);
        }

        public static void ToggleEffects()
        {
            SaveAudioMode(AudioType.Effects, IsEffectsOn() ? AudioMode.Off : AudioMode.On);
        }

        public static void PlayButtonClickedSound()
        {
            RuntimeManager.PlayOneShot("event:/UI/button_press");
        }

        #endregion

        #region private methods

        private static AudioMode GetAudioMode(AudioType audioType)
        {
            var key = GetPlayerPrefsKey(audioType);

            // A missing key counts as On, so both switches are enabled until the player changes
            // them.
            return (AudioMode) (PlayerPrefs.HasKey(key)
                                    ? PlayerPrefs.GetInt(key)
                                    : (int) AudioMode.On);
        }

        private static void SaveAudioMode(AudioType audioType, AudioMode audioMode)
        {
            // Only the stored value changes; the mixer keeps its current snapshot until
            // UpdateSnapshot runs.
            PlayerPrefs.SetInt(GetPlayerPrefsKey(audioType), (int) audioMode);
        }

        private static string GetPlayerPrefsKey(AudioType audioType)
        {
            // The key is the enum member's name. For example, AudioType.Music is stored under
            // "Music".
            return audioType.ToString();
        }

        #endregion

        #endregion
    }
}
