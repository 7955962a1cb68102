/*
 * Runs a combo meter for the Arkanoid level. Each brick hit during the Game phase adds score
 * toward the current combo level's threshold. Reaching the threshold moves to the next level,
 * resets the score and may spawn a combo text over the last hit brick and start a lightning spell.
 * Between hits the score decays once a delay runs out. The level and score reset on enable and
 * whenever the phase becomes SelectBall, while MaxLevel keeps the highest level reached and scales
 * points through CalculatePoints.
 */
using System;
using Welvalin.Arkanoid;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Shared.Library;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.UI.Arkanoid.Combo.Actions;
using Welvalin.UI.Arkanoid.Combo.Enums;
using TMPro;
using Welvalin.Arkanoid.UI;
using Welvalin.Bricks;

using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Arkanoid.Combo
{
    using Level = Welvalin.Arkanoid.Level;

    public class ComboManager : MonoBehaviour
    {
        /// <summary>
        /// Arguments are the current level index, the new score and that level's PointsToNextLevel;
        /// only the Score setter raises it.
        /// </summary>
        public QAction<int, float, float> OnScoreChanged = new QAction<int, float, float>();

        [SerializeField]
        private ComboSettings _comboSettings;
        /// <summary>
        /// Used both to ignore tiny score changes in the setter and to treat a near-zero score as
        /// empty in Update.
        /// </summary>
        private const float FloatTolerance = 0.001f;

        private Level _level;

        private float _score;
        /// <summary>
        /// Set when the last level's threshold is reached; it stops both gains and decay until
        /// OnEnable or a SelectBall phase clears it.
        /// </summary>
        private bool _isMaxLevelReached;
        /// <summary>
        /// Seconds left before decay starts; every hit and every level-up refills it from
        /// DecreaseDelay.
        /// </summary>
        private float _currentDecreaseDelay;

        private int _currentLevel;
        public int CurrentLevel => _currentLevel;
                
        private UiController _uiController;
        
        /// <summary>
        /// Only ever increases in this class; neither OnEnable nor the SelectBall reset lowers it.
        /// </summary>
        public int MaxLevel { get; private set; }
        
        /// <summary>
        /// Indexes ComboLevels by the current level, so ComboLevels must not be empty and
        /// _currentLevel must stay a valid index.
        /// </summary>
        private ComboLevel Settings => _comboSettings.ComboLevels[_currentLevel];
        private ComboSettings ComboSettings => _comboSettings;

        private BombingBuff _bombingBuff;
        private LightingSpell _lightingSpell;

        private float Score
        {
            get => _score;
            // Negative values are clamped to 0, and the event fires only when the stored value
            // moves by more than FloatTolerance; setting -0.5 while the score is already 0 stores
            // 0 and raises nothing.
            set
            {
                float temp = _score;
                _score = value;
                if (_score < 0)
                {
                    _score = 0;
                }

                if (Math.Abs(_score - temp) > FloatTolerance)
                {
                    OnScoreChanged.Invoke(_currentLevel, _score, Settings.PointsToNextLevel);
                }

            }
        }

        private Level Level => _level ?? (_level = FindObjectOfType<Level>());
        
        private UiController UiController => _uiController ?? (_uiController = FindObjectOfType<UiController>());

        private BombingBuff BombingBuff => _bombingBuff ?? (_bombingBuff = FindObjectOfType<BombingBuff>());
        private LightingSpell LightingSpell => _lightingSpell ?? (_lightingSpell = FindObjectOfType<LightingSpell>());

        private Brick _lastDamagedBrick;

        public float CurrentProgress => Mathf.Clamp01(_score / Settings.PointsToNextLevel);

        /// <summary>
        /// True only when effects are allowed and the next level exists and has a lightning action
        /// with at least one brick; at the last level it returns false.
        /// </summary>
        public bool HaveLightingSpellActionOnNextLevel()
        {
            if (!IsComboEffectsAllowed())
            {
                return false;
            }
            
            int nextLevelIndex = _currentLevel + 1;

            if (_comboSettings.ComboLevels.Length <= nextLevelIndex)
            {
                return false;
            }

            return _comboSettings.ComboLevels[nextLevelIndex].LightingSpellAction.BricksCount > 0;
        }

        /// <summary>
        /// Uses MaxLevel rather than the current level, so the bonus survives decay: with MaxLevel
        /// 2 and 10 base points the result is 30.
        /// </summary>
        public int CalculatePoints(int originPoints) => (MaxLevel + 1) * originPoints;

        private void OnEnable()
        {
            // Runs before _currentLevel is reset, so any event raised here reports the previous
            // level.
            Score = 0;
            _currentLevel = 0;
            _isMaxLevelReached = false;
            _currentDecreaseDelay = 0;
            
            Level.OnLevelPhaseChanged += LevelOnOnLevelPhaseChanged;
        }

        private void Start()
        {
            // Only bricks returned at Start are subscribed; OnDisable unsubscribes the same set.
            foreach (var brick in Level.GetBricks())
            {
                brick.OnDamaged += OnDamaged;
            }
        }

        private void Update()
        {
            // Decay pauses at the top level, at zero score, outside the Game phase and while the
            // level is paused.
            if (_isMaxLevelReached || Math.Abs(_score) < FloatTolerance || Level.LevelPhase != LevelPhase.Game || Level.Paused)
            {
                return;
            }

            _currentDecreaseDelay -= Time.deltaTime;

            if (_currentDecreaseDelay < 0)
            {
                // With DecreaseScorePerSecond 5 and a 0.02 s frame, each frame removes 0.1 until
                // the setter clamps at 0.
                Score -= Time.deltaTime * Settings.DecreaseScorePerSecond;
            }
        }

        private void OnDisable()
        {
            foreach (var brick in Level.GetBricks())
            {
                brick.OnDamaged -= OnDamaged;
            }
            Level.OnLevelPhaseChanged -= LevelOnOnLevelPhaseChanged;
        }
        
        private void LevelOnOnLevelPhaseChanged(LevelPhase levelPhase)
        {
            if (levelPhase != LevelPhase.SelectBall)
            {
                return;
            }
            
            // The level is reset before Score so the raised event carries level 0 and its
            // threshold.
            _currentLevel = 0;
            _isMaxLevelReached = false;
            Score = 0;
        }

        private void OnDamaged(Brick brick)
        {
            if (_isMaxLevelReached || Level.LevelPhase != LevelPhase.Game || Level.Paused)
            {
                return;
            }

            float score = Score + Settings.AddScore;
            // With min equal to the value, Clamp only caps at the threshold: score 18 plus
            // AddScore 5 with a threshold of 20 stores 20, so the check below sees exact equality.
            Score = Mathf.Clamp(score, score, Settings.PointsToNextLevel);

            _currentDecreaseDelay = Settings.DecreaseDelay;

            if (IsEnoughScoreForNextLevel())
            {
                // Kept so the combo text can be placed over this brick.
                _lastDamagedBrick = brick;

                if (IsComboLevelCanBeUpdated())
                {
                    UpdateComboLevel();
                    CallActions();
                }
                else
                {
                    // At the last level the capped score stays at the threshold and further hits
                    // are ignored.
                    _isMaxLevelReached = true;
                }
            }
        }

        private bool IsComboEffectsAllowed()
        {
            return Level.HouseModel.IsOpened() || Level.HouseModel.Settings.Id > 2;
        }
                
        private void CallActions()
        {
            if (!IsComboEffectsAllowed())
            {
                return;
            }

            // Called after UpdateComboLevel, so Settings already points at the newly reached
            // level's actions.
            Activate(Settings.TextAction);
            Activate(Settings.LightingSpellAction);
        }

        private bool IsComboLevelCanBeUpdated() => (_currentLevel != _comboSettings.ComboLevels.Length - 1);

        private void UpdateComboLevel()
        {
            // Incremented first so the score reset and the new delay use the new level's settings.
            _currentLevel++;
            Score = 0;
            _currentDecreaseDelay = Settings.DecreaseDelay;

            if (_currentLevel > MaxLevel)
            {
                MaxLevel = _currentLevel;
            }
        }
        
        private bool IsEnoughScoreForNextLevel() => Score >= Settings.PointsToNextLevel;

        #region Actions        

        private void Activate(LightingSpellAction action)
        {
            if (action.BricksCount <= 0)
            {
                return;
            }

            LightingSpell.StartLighting(action.BricksCount, action.PureDamage);
        }

        private void Activate(TextAction action)
        {
            if (action.TextActionType == TextActionType.None)
            {
                return;
            }
            
            // Spawns only the first ComboText whose Type matches; with no match nothing is shown.
            for (int i = 0; i < ComboSettings.ComboTexts.Length; i++)
            {
                if (ComboSettings.ComboTexts[i].Type == action.TextActionType)
                {
                    GameObject go = UiController.InstantiateComboTextAction(ComboSettings.ComboTexts[i].Prefab);
                    RectTransform rectTransform = go.GetComponent<RectTransform>();
                    
                    // Viewport coordinates run from 0 to 1 like anchors, so equal min and max
                    // anchors pin the text over the brick on screen.
                    Vector2 pos = Camera.main.WorldToViewportPoint(_lastDamagedBrick.transform.position);
                    rectTransform.anchorMax = pos;
                    rectTransform.anchorMin = pos;
                    return;
                }
            }
        }
        
        #endregion
    }
}
