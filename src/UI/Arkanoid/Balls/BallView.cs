/*
 * Drives one ball-category button in the Arkanoid level HUD: it shows the player's count for its
 * category, highlights itself when that category is selected, and shows a no-ball state or hides
 * when the count runs out. Player manager events, subscribed while enabled, and the ball
 * controller's selection event, subscribed from Start to OnDestroy, lead back to Refresh or to the
 * highlight. Tapping selects or deselects the category when balls remain, or opens the purchase
 * modal when none do, closing and reopening the ball panel around it. The level is found lazily
 * through the Level property.
 */
using DG.Tweening;
using Welvalin.Arkanoid;
using Welvalin.Balls.Enums;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Arkanoid.Balls
{
    public class BallView : MonoBehaviour
    {
        /// <summary>
        /// Category this view represents; Common skips the zero-count branch of Refresh.
        /// </summary>
        public BallCategory BallCategory;
        
        [SerializeField]
        private TextMeshProUGUI _ballCountLabel;
        [SerializeField]
        private GameObject _noBallEffect;
        [SerializeField]
        private Button _button;
        [SerializeField]
        private Animator _ballAnimator;
        [SerializeField]
        private float _priceMultiplier;
        [SerializeField]
        private GameObject _onTapEffect;
        [SerializeField]
        private GameObject _onAddEffect;
        [SerializeField]
        private GameObject _selectedEffect;
        
        /// <summary>
        /// Cached by the Level property on first use.
        /// </summary>
        private Welvalin.Arkanoid.Level _level;
        /// <summary>
        /// Set in OnEnable, so it is null until the view has been enabled once.
        /// </summary>
        private PlayerManager _playerManager;
        
        private const string AnimatorBallAdded = "BallAdd";
        private const string AnimatorBallSelected = "BallSelect";
        private SlingshotController _slingshotController;

        public void Refresh()
        {
            // Any additional ball hides the view regardless of category or count.
            if (Level.AdditionalBall > 0)
            {
                gameObject.SetActive(false);
                return;
            }
            
            // Only non-Common categories reach this branch; a Common view keeps showing its count
            // even at zero.
            if (BallCategory != BallCategory.Common &&
                Shared.Scripts.Game.Player.GetBallCount(BallCategory) <= 0)
            {
                var currentObejealIninteractionObject = Shared.Scripts.Game.MapManager.GetInteractionObjectByAlias(InteractionObjectAlias.ObeliskEpisode2);
                // With the obelisk working the button stays visible with the no-ball effect, so a
                // tap reaches the purchase branch of OnClick; otherwise the view is hidden.
                if (currentObejealIninteractionObject != null && 
                    currentObejealIninteractionObject.Status == InteractionObjectStatus.Working)
                {
                    _ballCountLabel.gameObject.SetActive(false);
                    _noBallEffect.SetActive(true);
                }
                else
                {
                    gameObject.SetActive(false);
                }

                _selectedEffect.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            _ballCountLabel.gameObject.SetActive(true);
            var ballCount = _playerManager.GetBallCount(BallCategory);
            _ballCountLabel.text = ballCount.ToString();
            _noBallEffect.SetActive(false);

            // The highlight follows the controller's current selection.
            _selectedEffect.SetActive(Level.BallController.SelectedBall == BallCategory);
        }

        /// <summary>
        /// Public entry point used by the button; always plays the selection animation.
        /// </summary>
        public void Click()
        {
            OnClick();
        }
        
        private void OnEnable()
        {
            _playerManager = Shared.Scripts.Game.Player;
            _button.onClick.AddListener(Click);
            _playerManager.OnBonusCountIncreased += BonusCountIncreased;
            _playerManager.OnBallCountDecreased += BallCountDecreased;
        }

        private void Start()
        {
            // Subscribed in Start rather than OnEnable, so it stays attached while the view is
            // disabled until OnDestroy removes it.
            Level.BallController.OnBallSelected += OnBallSelected;
            Refresh();
        }

        private void OnBallSelected(BallCategory ballCategory, Vector3 startPosition)
        {
            // Only switches the highlight on for this category; switching it off happens in
            // Refresh and OnClick.
            if (BallCategory != ballCategory) return;

            _selectedEffect.SetActive(true);
        }

        private void OnDestroy()
        {
            Level.BallController.OnBallSelected -= OnBallSelected;
        }


        private void OnDisable()
        {
            _button.onClick.RemoveListener(Click);
            _playerManager.OnBonusCountIncreased -= BonusCountIncreased;
            _playerManager.OnBallCountDecreased -= BallCountDecreased;
        }

        private void BonusCountIncreased(BallCategory category, BonusIncreaseType type, int count)
        {
            if (category != BallCategory) return;
            
            Refresh();
            // The delayed add animation plays only for increases of type ByModal; other increases
            // just refresh.
            if (type == BonusIncreaseType.ByModal)
            {
                StartCoroutine(PlayAddEffect());
            }
        }
        
        private void BallCountDecreased(BallCategory category, int count)
        {
            if (category != BallCategory) return;
            
            Refresh();
        }

        private void PlayTapEffect()
        {
            // Turning the effect off then on restarts it even if it is still playing.
            _onTapEffect.SetActive(false);
            _onTapEffect.SetActive(true);
        }

        private System.Collections.IEnumerator PlayAddEffect()
        {
            yield return new WaitForSeconds(0.8f);

            _ballAnimator.SetTrigger(AnimatorBallAdded);

            _onAddEffect.SetActive(false);
            _onAddEffect.SetActive(true);
        }

        private void OnClick(bool showBallSelectedAnimation = true)
        {
            PlayTapEffect();
            var ballCount = _playerManager.GetBallCount(BallCategory);
            if (ballCount > 0)
            {
                // Tapping toggles: an unselected category becomes selected and tapping the
                // selected one reverts to Common, e.g. tapping this view twice selects it, then
                // Common.
                var selectedBall = Level.BallController.SelectedBall != BallCategory ? BallCategory : BallCategory.Common;
                FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press");
                Level.BallController.SelectBall(selectedBall);
                // Read back from the controller after SelectBall rather than taken from
                // selectedBall.
                _selectedEffect.SetActive(Level.BallController.SelectedBall == BallCategory);

                if (showBallSelectedAnimation)
                {
                    _ballAnimator.SetTrigger(AnimatorBallSelected);   
                }
            }
            else
            {
                // Whether the panel was open is captured before closing so the modal callback can
                // restore it.
                var needReopen = Level.BallController.IsOpened;
                if (needReopen)
                {
                    Level.BallController.ClosePanel();
                }
                BuyFireBuffModal.Show(null, result =>
                {
                    // Reopens for any modal result; the result itself is not inspected.
                    if (needReopen)
                    {
                        Level.BallController.OpenPanel();
                    }
                });
            }
        }

        /// <summary>
        /// Searches with FindObjectOfType only while the cache is null, then reuses the cached
        /// level.
        /// </summary>
        private Welvalin.Arkanoid.Level Level => _level ?? (_level = FindObjectOfType<Welvalin.Arkanoid.Level>());
    }
}
