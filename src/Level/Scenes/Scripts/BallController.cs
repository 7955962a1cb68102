/*
 * Runs the ball selection step between shots: it opens the spell and ball card panels, picks which
 * ball goes next and launches it from the slingshot, reporting both through OnBallSelected and
 * OnBallLaunched. Both public actions do something only while the level is in the SelectBall
 * phase. A launch moves the level into the Game phase and takes one ball of the chosen category
 * from the player. The balls-count panel is shown or hidden as panels open and close, balls die
 * and the level phase changes, and both card animators close on a win or a loss.
 */
using Welvalin.Arkanoid;
using Welvalin.Balls.Enums;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Extensions;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Balls;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.Level.Scenes.Scripts
{
    public class BallController : MonoBehaviour
    {
        #region Unity editor

        [SerializeField] private Vector3 _startPoint;
        [SerializeField] private Animator _spellsAnimator;
        [SerializeField] private Animator _ballsAnimator;
        [SerializeField] private BallView[] _ballViews;

        #endregion

        #region Animations

        /// <summary>
        /// Trigger names are hashed once and shared by all instances.
        /// </summary>
        private static readonly int TriggerOpenCards = Animator.StringToHash("Open");
        private static readonly int TriggerCloseCards = Animator.StringToHash("Close");

        #endregion

        /// <summary>
        /// Set when SelectBall is called with additionalBall true; while set, the count panel is
        /// shown again on the next SelectBall phase.
        /// </summary>
        private bool _additionalBallActivated;
        private BallsCountPanel _ballsCountPanel;
        private Arkanoid.Level _level;

        public QAction<BallCategory, Vector3> OnBallSelected = new QAction<BallCategory, Vector3>();
        public QAction<BallCategory, Vector3, Vector3> OnBallLaunched = new QAction<BallCategory, Vector3, Vector3>();

        public bool IsOpened { get; set; }

        public BallCategory SelectedBall { get; private set; }

        private Arkanoid.Level Level => _level ?? (_level = FindObjectOfType<Arkanoid.Level>());

        private BallsCountPanel BallsCountPanel =>
            _ballsCountPanel ?? (_ballsCountPanel = FindObjectOfType<BallsCountPanel>());

        public void SelectFirstBall()
        {
            if (Level.LevelPhase != LevelPhase.SelectBall)
            {
                return;
            }

            // When a spell hint is due for this level, the card panel opens only after the hint
            // panel is dismissed; the ball is still chosen and announced right away.
            var needShowSpellHint = Shared.Scripts.Game.MapManager.SpellHintCounterHelper
                .NeedShowSpellHintForLevel(Level.HouseModel.Settings.Id);
            if (needShowSpellHint)
            {
                var useSpellPanel = (UseSpellPanel) MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType.UseSpell);
                useSpellPanel.Init(() => { });
                useSpellPanel.Show(b => OpenPanel());
            }
            else
            {
                OpenPanel();
            }

            // GetNextBall prefers Fire, then Simple; with neither left it returns None, which
            // falls back to Simple.
            SelectedBall = GetNextBall();

            if (SelectedBall == BallCategory.None)
            {
                SelectedBall = BallCategory.Simple;
            }

            OnBallSelected.Invoke(SelectedBall, _startPoint);
        }

        public void LaunchBallFromSlingshot(Vector3 direction, Vector3 origin)
        {
            if (Level.LevelPhase != LevelPhase.SelectBall)
            {
                return;
            }

            // Spell cards are closed before the launch event, so no spell view stays open during
            // play.
            foreach (var spellController in Level.SpellControllers)
            {
                spellController.View.Close();
            }

            // The event fires before the phase switches to Game, and the ball count is decreased
            // after it; a None selection is sent as Simple.
            OnBallLaunched.Invoke(GetSelectedBallCategory(), direction, origin);
            Level.LevelPhase = LevelPhase.Game;
            Level.LevelStatistic.OnBallLaunches();
            Shared.Scripts.Game.Player.DecreaseBallCount(GetSelectedBallCategory());
        }

        private BallCategory GetNextBall()
        {
            if (Shared.Scripts.Game.Player.GetBallCount(BallCategory.Fire) > 0)
            {
                return BallCategory.Fire;
            }

            if (Shared.Scripts.Game.Player.GetBallCount(BallCategory.Simple) > 0)
            {
                return BallCategory.Simple;
            }

            return BallCategory.None;
        }

        /// <summary>
        /// With fireEvent false the selection changes silently. Choosing a regular ball after an
        /// additional ball was used logs an error but still applies the choice and clears the flag.
        /// </summary>
        public void SelectBall(BallCategory category, bool fireEvent = true, bool additionalBall = false)
        {
            SelectedBall = category;
            if (_additionalBallActivated && !additionalBall)
            {
                Debug.LogError("Can't continue game after free ad ball used");
            }

            _additionalBallActivated = additionalBall;
            if (fireEvent)
            {
                OnBallSelected.Invoke(SelectedBall, _startPoint);
            }
        }

        /// <summary>
        /// The spells animator always opens; the balls animator opens, and the spell views refresh,
        /// only when Level.HasStep() is true.
        /// </summary>
        public void OpenPanel()
        {
            foreach (var ballView in _ballViews)
            {
                ballView.Refresh();
            }

            IsOpened = true;
            OpenPanel(_spellsAnimator);

            if (Level.HasStep())
            {
                foreach (var spellController in Level.SpellControllers)
                {
                    spellController.View.Refresh();
                }
                OpenPanel(_ballsAnimator);
            }

            if (!BallsCountPanel.Showed)
            {
                BallsCountPanel.Show(Level.BallsLeft);
            }
        }
        
        public void ClosePanel()
        {
            IsOpened = false;
            ClosePanel(_spellsAnimator);

            if (Level.HasStep())
            {
                foreach (var spellController in Level.SpellControllers)
                {
                    spellController.View.OnHide();
                }
                ClosePanel(_ballsAnimator);
            }

            BallsCountPanel.Hide();
        }

        public void Initialize()
        {
            BallsCountPanel.Initialize(Level.MaxBallsAtLevel);
        }

        private void OnEnable()
        {
            Level.OnLevelPhaseChanged += LevelPhaseChanged;
            Level.OnBallDied += OnBallDied;
        }

        private void OnDisable()
        {
            Level.OnLevelPhaseChanged -= LevelPhaseChanged;
            Level.OnBallDied -= OnBallDied;
        }

        private void OnBallDied(Ball ball)
        {
            BallsCountPanel.Show(Level.BallsLeft);
        }

        public void HideBallCountPanel()
        {
            BallsCountPanel.Hide();
        }

        /// <summary>
        /// Any phase other than Win or Loose ends after the optional count refresh; on a loss the
        /// count panel stays visible while both card animators close.
        /// </summary>
        private void LevelPhaseChanged(LevelPhase levelPhase)
        {
            if (_additionalBallActivated && levelPhase == LevelPhase.SelectBall)
            {
                BallsCountPanel.Show(Level.BallsLeft);
            }

            if (levelPhase != LevelPhase.Win && levelPhase != LevelPhase.Loose)
            {
                return;
            }

            if (levelPhase == LevelPhase.Win)
            {
                BallsCountPanel.Hide();
            }

            ClosePanel(_spellsAnimator);
            ClosePanel(_ballsAnimator);
        }

        /// <summary>
        /// Clearing the opposite trigger stops a still-pending Close from firing right after Open;
        /// ClosePanel does the reverse.
        /// </summary>
        private void OpenPanel(Animator animator)
        {
            animator.ResetTrigger(TriggerCloseCards);
            animator.SetTrigger(TriggerOpenCards);
        }

        private void ClosePanel(Animator animator)
        {
            animator.ResetTrigger(TriggerOpenCards);
            animator.SetTrigger(TriggerCloseCards);
        }

        private BallCategory GetSelectedBallCategory()
        {
            return SelectedBall == BallCategory.None ? BallCategory.Simple : SelectedBall;
        }
    }
}
