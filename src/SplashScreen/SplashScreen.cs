/*
 * Drives a splash overlay that hides scene transitions. LoadScene plays the open animation, then a
 * coroutine waits until IsOpen is set and StopLoading is clear before loading the scenes
 * asynchronously with activation held back. The logo sprites are picked by the configured
 * publisher type and the current localization language each time the overlay opens. When the
 * target scene finishes loading, OnLoadingCompleted posts OnSceneLoadedMessage, the spinner is
 * hidden, the close animation is triggered and a loading-finish statistic is sent; OnClose later
 * clears IsOpen and posts a message of its own. ReloadGame abandons any load in progress and
 * restarts from the Start scene.
 */
using System.Collections;
using System.Linq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Welvalin.SplashScreen
{
    [RequireComponent(typeof(Animator))]
    public class SplashScreen : MonoSingleton<SplashScreen>
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private SpriteRenderer _backgroundLogoSpriteRenderer;
        [SerializeField] private SpriteRenderer _foregroundLogoSpriteRenderer;
        [SerializeField] private Transform _spinnerTransform;
        [SerializeField] private SplashScreenSprite[] _splashScreenSprites;
        /// <summary>
        /// Main scene load, kept in a field so the coroutine can release activation once progress
        /// reaches 0.9.
        /// </summary>
        private AsyncOperation _operation;
        /// <summary>
        /// GUI scene load; it stays set after a load that used a GUI scene.
        /// </summary>
        private AsyncOperation _guiLoadingOperation;
        
        /// <summary>
        /// Raised with the target scene name once the main scene's data is loaded but before it is
        /// activated.
        /// </summary>
        public QAction<string> OnSceneLoadStart = new QAction<string>();

        /// <summary>
        /// Scene most recently requested; LoadScene ignores a repeat request for it unless forced,
        /// and ReloadGame clears it.
        /// </summary>
        private string _targetSceneName;
        /// <summary>
        /// Handle of the running load coroutine, so ReloadGame can stop it.
        /// </summary>
        private Coroutine _coroutine;

        /// <summary>
        /// Set by OnOpen and cleared by OnClose; LoadSceneCoroutine does not start loading until it
        /// is true, and Open does nothing while it is true.
        /// </summary>
        public bool IsOpen { get; set; }
        /// <summary>
        /// While true, LoadSceneCoroutine keeps waiting even when the overlay is open; it is reset
        /// to false on enable and on reload.
        /// </summary>
        public bool StopLoading { get; set; }

        /// <summary>
        /// Trigger names are hashed once, so SetTrigger avoids a string lookup on each call.
        /// </summary>
        private static readonly int OpenTrigger = Animator.StringToHash("Open");
        private static readonly int CloseTrigger = Animator.StringToHash("Close");

        public void Open()
        {
            // Already open: the sprites are left as they are and the animation is not replayed.
            if (IsOpen)
            {
                return;
            }

            // The logo is refreshed before the animation shows it, since the language may have
            // changed since Awake.
            SetSplashScreenSprites();
            _animator.SetTrigger(OpenTrigger);
        }

        private void LogOpenin()
        {
            DevToDevController.Instance.SendNpe_LoadingStart();
        }

        private void LogClosing()
        {
            DevToDevController.Instance.SendNpe_LoadingFinish();
        }

        /// <summary>
        /// Marks the overlay as open, which releases the wait at the start of LoadSceneCoroutine.
        /// </summary>
        public void OnOpen()
        {
            IsOpen = true;            
        }

        /// <summary>
        /// Clears IsOpen so the next Open call plays the animation again.
        /// </summary>
        public void OnClose()
        {
            IsOpen = false;

            MessagingSystem.Instance.EnqueueMessage(new SpalashScreeOpenMessage());
        }

        public void LoadScene(string sceneName, string guiSceneName, bool force = false)
        {
            // Example: a second LoadScene("Map", ...) while "Map" is the current target returns
            // here, so no second coroutine starts; pass force to load it again.
            if (_targetSceneName == sceneName && !force)
            {
                return;
            }
            _targetSceneName = sceneName;
            Open();
            // The handle is overwritten, so ReloadGame can stop only the latest coroutine.
            _coroutine = StartCoroutine(LoadSceneCoroutine(_targetSceneName, guiSceneName));
        }

        public void ReloadGame()
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }

            StopLoading = false;
            // Clearing the target lets a later LoadScene request the same scene again without
            // force.
            _targetSceneName = string.Empty;
            Game.Reset();
            // Loaded synchronously in single mode, which replaces every loaded scene.
            SceneManager.LoadScene("Start");
        }

        protected override void Awake()
        {
            base.Awake();
            // Awake sets the logo and logs the loading start once for this instance, without
            // playing the open animation.
            SetSplashScreenSprites();
            LogOpenin();
        }

        private void OnEnable()
        {
            // Each time the object is enabled, any pause left over from before is dropped.
            StopLoading = false;
        }

        private void SetSplashScreenSprites()
        {
            if (_spinnerTransform != null)
            {
                _spinnerTransform.gameObject.SetActive(value: true);
            }

            var currentLanguageCode = I2.Loc.LocalizationManager.CurrentLanguageCode;

            // First throws InvalidOperationException if no entry matches the configured publisher
            // type, so every publisher needs an entry.
            var splashScreenSprite = _splashScreenSprites.First(x => x.PublisherType == Game.Config.PublisherType);
            for (var i = 0; i < splashScreenSprite.LocalizedSprites.Length; i++)
            {
                // The first localized sprite whose language code matches is applied to both
                // renderers; the default below is used only when none matches.
                if (splashScreenSprite.LocalizedSprites[i].SystemLanguageCode == currentLanguageCode)
                {
                    _backgroundLogoSpriteRenderer.sprite = splashScreenSprite.LocalizedSprites[i].Sprite;
                    _foregroundLogoSpriteRenderer.sprite = splashScreenSprite.LocalizedSprites[i].Sprite;
                    return;
                }
            }
            if (_backgroundLogoSpriteRenderer != null)
            {
                _backgroundLogoSpriteRenderer.sprite = splashScreenSprite.DefaultSprite;
            }
            if (_foregroundLogoSpriteRenderer != null)
            {
                _foregroundLogoSpriteRenderer.sprite = splashScreenSprite.DefaultSprite;
            }            
        }

        private void OnLoadingCompleted(AsyncOperation asyncOperation)
        {
            MessagingSystem.Instance.EnqueueMessage(new OnSceneLoadedMessage(_targetSceneName));
        }

        private IEnumerator LoadSceneCoroutine(string sceneName, string guiSceneName)
        {
            // Waits one frame at a time until the overlay reports open and loading is not paused.
            while (!IsOpen || StopLoading)
            {
                yield return null;
            }

            var loadSceneMode = LoadSceneMode.Single;

            if (!string.IsNullOrEmpty(guiSceneName))
            {
                // The GUI scene is loaded in single mode, replacing the current scenes; the main
                // scene is then added on top of it in additive mode.
                _guiLoadingOperation = SceneManager.LoadSceneAsync(guiSceneName);
                _guiLoadingOperation.allowSceneActivation = false;
                // With activation disabled, Unity stops progress at 0.9 once loading is done, so
                // this loop waits for the data to be ready.
                while (_guiLoadingOperation.progress < 0.9f)
                {
                    yield return null;
                }
                loadSceneMode = LoadSceneMode.Additive;
            }
            
            // Releases the GUI scene held above so that it activates.
            if (_guiLoadingOperation != null)
            {
                _guiLoadingOperation.allowSceneActivation = true;
            }
            _operation = SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
            // Subscribed before activation, so the loaded message is posted when the operation
            // finishes.
            _operation.completed += OnLoadingCompleted;
            _operation.allowSceneActivation = false;
            while (_operation.progress < 0.9f)
            {
                yield return null;
            }
            
            OnSceneLoadStart.Invoke(_targetSceneName);
            
            // Activating now lets the operation finish, and the yield below waits for it.
            _operation.allowSceneActivation = true;
            yield return _operation;

            // The overlay starts closing only after the scene is active, so the switch stays
            // hidden.
            _spinnerTransform.gameObject.SetActive(false);
            _animator.SetTrigger(CloseTrigger);
            LogClosing();
        }
    }
}
