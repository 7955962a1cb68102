/*
 * Drives a rewarded-advert button through four states: ready to watch, limit reached with a
 * countdown, already watched, and not available. AdvButton owns the reward count label and the
 * reward sprite. On its first Init it creates an AdvButtonContent and hands it the button and
 * label. AdvButtonContent holds the state logic and the countdown, which the owner's Update
 * advances every frame. Each Init call reactivates the object and first clears the previous state,
 * so the latest Init decides what is shown.
 */
using System;
using DG.Tweening;
using I2.Loc;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.UserManage.Records;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Welvalin.Map.CookingSlots.UI
{
    public class AdvButton : MonoBehaviour
    {
        [SerializeField] private Button _watchAndGetRewardButton;
        [SerializeField] private TextMeshProUGUI _buttonText;
        [SerializeField] private TextMeshProUGUI _rewardCount;
        [SerializeField] private Sprite _rewardSpriteToSet;
        [SerializeField] private Image _rewardImageInPrefab;
        
        /// <summary>
        /// Created by the first Init call, so Update does nothing until one of the Init methods has
        /// run.
        /// </summary>
        private AdvButtonContent _advButtonContent;

        private void ResetState()
        {
            if (_advButtonContent == null)
            {
                _advButtonContent = new AdvButtonContent();
                _advButtonContent.Setup(_watchAndGetRewardButton, _buttonText);
            }

            gameObject.SetActive(true);
        }
        
        public void Init(int rewardCount, UnityAction onAdvShowed, string buttonText = null)
        {
            ResetState();
            SetRewardCountText(rewardCount.ToString());
            _advButtonContent.Init(onAdvShowed, buttonText);
        }

        public void InitLimitExceeded(int rewardCount, Func<int> timerFunction, Action reinitAction)
        {
            ResetState();
            SetRewardCountText(rewardCount.ToString());
            _advButtonContent.InitLimitExceeded(timerFunction, reinitAction);
        }

        public void InitWatched(int rewardCount)
        {
            ResetState();
            SetRewardCountText(rewardCount.ToString());
            _advButtonContent.InitWatched();
        }

        public void InitNotAvailable()
        {
            ResetState();
            _advButtonContent.OnAdvNotAvailable();
        }
        
        /// <summary>
        /// The count label is optional; without one the count is not shown.
        /// </summary>
        private void SetRewardCountText(string text)
        {
            if (_rewardCount == null)
                return;
            _rewardCount.text = text;
        }

        /// <summary>
        /// Puts the chosen reward sprite on the prefab image on every enable; if either reference
        /// is missing, the image keeps its current sprite.
        /// </summary>
        protected void OnEnable()
        {
            ApplySelectedSprite();
        }
        
        private void ApplySelectedSprite()
        {
            if (_rewardImageInPrefab != null && _rewardSpriteToSet != null)
            {
                _rewardImageInPrefab.sprite = _rewardSpriteToSet;
            }
        }

        /// <summary>
        /// Stores the sprite so later enables keep using it, and applies it straight away.
        /// </summary>
        public void ResetSprite(Sprite sprite)
        {
            _rewardSpriteToSet = sprite;
            ApplySelectedSprite();
        }
        
        protected void Update()
        {
            _advButtonContent?.Update();
        }
    }
    
    /// <summary>
    /// Marked Serializable, so its button and label can be assigned where it is a serialized field,
    /// as in AdvButtonSimple; AdvButton fills them through Setup instead.
    /// </summary>
    [Serializable]
    public class AdvButtonContent
    {
        [SerializeField] private Button _watchAndGetRewardButton;
        [SerializeField] private TextMeshProUGUI _buttonText;
        
        /// <summary>
        /// Set only in the limit-exceeded state; while it is set, each Update rewrites the label
        /// with the remaining time.
        /// </summary>
        private Func<int> _timerFunction;
        private Action _reinitAction;
        private string _buttonAvailableText;
        /// <summary>
        /// Read from localization on the first Reset and used whenever Init gets no button text.
        /// </summary>
        private string _defaultButtonText;

        public void Setup(Button watchAndGetRewardButton, TextMeshProUGUI buttonText)
        {
            _watchAndGetRewardButton = watchAndGetRewardButton;
            _buttonText = buttonText;
        }

        /// <summary>
        /// Common first step of every state: it clears the countdown, disables the button and shows
        /// the wait text until the state sets its own.
        /// </summary>
        private void Reset()
        {
            _timerFunction = null;
            _reinitAction = null;
            _watchAndGetRewardButton.interactable = false;
            if (_defaultButtonText == null)
                _defaultButtonText = I2.Loc.ScriptLocalization.Main.no_balls_modal_free_button;
            _buttonText.text = I2.Loc.ScriptLocalization.Main.modal_adv_button_wait;
        }
        
        public void Init(UnityAction onAdvShowed,  string buttonText = null)
        {
            Reset();
            _buttonAvailableText = buttonText;
            _watchAndGetRewardButton.onClick.RemoveAllListeners();
            // The click checks advert readiness again at tap time; if no advert is ready, the
            // button switches to not available instead of calling back.
            _watchAndGetRewardButton.onClick.AddListener(() =>
            {
                if (AdvertisingManager.AdvPlayform.IsReady())
                {
                    onAdvShowed();
                }
                else
                {
                    OnAdvNotAvailable();
                }
            });
            _buttonText.text = I2.Loc.ScriptLocalization.Main.modal_adv_button_wait;
            // Enables the button only with network access and a ready advert; otherwise it shows
            // not available.
            OnInternetCheckSuccess();
        }
        
        public void InitLimitExceeded(Func<int> timerFunction, Action reinitAction)
        {
            Reset();
            _reinitAction = reinitAction;
            _timerFunction = timerFunction;
            UpdateTimer();
        }
        
        public void InitWatched()
        {
            Reset();
            _buttonText.text = I2.Loc.ScriptLocalization.Main.modal_adv_button_already_got;
        }

        private void OnInternetCheckSuccess()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable ||
                !AdvertisingManager.AdvPlayform.IsReady())
            {
                OnAdvNotAvailable();
                return;
            }

            _buttonText.text = _buttonAvailableText ?? _defaultButtonText;
            _watchAndGetRewardButton.interactable = true;
        }

        private void OnInternetCheckFailed()
        {
            _buttonText.text = I2.Loc.ScriptLocalization.Main.modal_adv_button_no_internet;
            _watchAndGetRewardButton.interactable = false;
        }

        public void OnAdvNotAvailable()
        {
            _buttonText.text = I2.Loc.ScriptLocalization.Main.modal_adv_button_not_available;
            // Asks the advert platform to reload and keeps the button disabled; readiness is
            // checked again on the next Init or click.
            AdvertisingManager.AdvPlayform.ReloadAdv();
            _watchAndGetRewardButton.interactable = false;
        }
        
        public void Update()
        {
            UpdateTimer();
        }
        
        private void UpdateTimer()
        {
            if (_timerFunction == null)
                return;
            int time = _timerFunction();
            // A zero result runs the reinit action instead of updating the label; without a reinit
            // action, zero is shown as "00:00:00".
            if (time == 0 && _reinitAction != null)
            {
                _reinitAction();
                return;
            }
            TimeSpan timeView = TimeSpan.FromSeconds(time);
            // TimeSpan's default format, so 3725 seconds shows as "01:02:05".
            _buttonText.text = timeView.ToString();
        }
    }
}
