/*
 * Runs one brick-breaking level: it keeps the registries of bricks, balls and level objects, the
 * level phase, and the bonus, spell and resource state, and it decides when the level is won or
 * lost. Touches from Lean Touch are raycast onto the floor to draw the paddle inside the paddle
 * zone, and BallController events select and launch the ball that sits in the first slot of the
 * ball list. Removing the last brick sets a win flag, and losing the last ball with no steps left
 * sets a loss flag. Update handles either flag on the next frame, so the outcome work never runs
 * inside a brick or ball callback. On a win, points are computed from play time, paddle draws and
 * launched balls, and statistics and level messages are sent. ActivateBonus applies bonuses to the
 * balls or the paddle, and a bonus that meets its opposite cancels it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Lean.Touch;
using Welvalin.App;
using Welvalin.Arkanoid.LevelMessages;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.Arkanoid.UI;
using Welvalin.Arkanoid.UI.Camera;
using Welvalin.Arkanoid.UI.ComixEffects;
using Welvalin.Balls.Enums;
using Welvalin.BuffsDebuffs.Bonuses;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Bricks;
using Welvalin.Bricks.Animations;
using Welvalin.Bricks.King;
using Welvalin.Bricks.LevelObjects;
using Welvalin.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Resources.Scripts;
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Level.Scenes.Scripts.Interfaces;
using Welvalin.Map.Houses.DataHelpers;
using Welvalin.Map.Houses.Models;
using Welvalin.Paddle;
using Welvalin.Quests.Behaviour;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Services.DevToDevStatistic.Enums;
using Welvalin.Shared.Enums;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Helpers;
using Welvalin.Shared.Scripts.Save.Configs;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Music;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Combo;
using Welvalin.UI.Arkanoid.Spells;
using UnityEngine;

namespace Welvalin.Arkanoid
{
    public class Level : MonoBehaviour
    {
        /// <summary>
        /// FMOD event paths played as one-shots by ActivateBonus when the matching bonus is taken.
        /// </summary>
        [SerializeField] [EventRef]
        private string _bonusTakeBigball = "event:/Bonuses/bonus_take_bigball";
        [SerializeField] [EventRef]
        private string _bonusTakeExtraball = "event:/Bonuses/bonus_take_extraball";
        [SerializeField] [EventRef]
        private string _bonusTakeQuickball = "event:/Bonuses/bonus_take_quickball";
        [SerializeField] [EventRef]
        private string _bonusTakeSlowball = "event:/Bonuses/bonus_take_slowball";
        [SerializeField] [EventRef]
        private string _bonusTakeSmallball = "event:/Bonuses/bonus_take_smallball";
        [SerializeField] [EventRef]
        private string _bonusTakeShootingpaddle = "event:/Bonuses/bonus_take_shootingpaddle";
        [SerializeField] [EventRef]
        private string _bonusTakeStickypaddle = "event:/Bonuses/bonus_take_stickypaddle";

        /// <summary>
        /// Both of these are played together by GameWin, right after the win music is started.
        /// </summary>
        [SerializeField] [EventRef]
        private string _extraballWinparty = "event:/Balls/extraball_winparty";
        [SerializeField] [EventRef]
        private string _levelWinHappyMusic = "event:/UI/level_win_happy_music";

        /// <summary>
        /// Scoring tunables read by CalculatePoints. Each of the three parts is a maximum minus a
        /// coefficient times a count (seconds played, paddle draws, launched balls).
        /// </summary>
        [SerializeField] private int _maxPointsForTime = 50;
        [SerializeField] private float _coefficientForTime = 0.5f;
        [SerializeField] private int _maxPointsFoPaddle = 50;
        [SerializeField] private float _coefficientForPaddle = 0.5f;
        [SerializeField] private int _maxPointsFoBalls = 50;
        [SerializeField] private float _coefficientForSimpleBalls = 0.5f;
        [SerializeField] private float _coefficientFoFireBalls = 0.5f;
        /// <summary>
        /// OnLevelPhaseChanged fires from the LevelPhase setter, OnBrickDestroyed from RemoveBrick,
        /// OnLevelWin from WaitAndWin, and OnResourcesChanged after a caught resource. OnBallDied
        /// fires only when the last active ball dies.
        /// </summary>
        public QAction<LevelPhase> OnLevelPhaseChanged = new QAction<LevelPhase>();
        public QAction<Brick> OnBrickDestroyed = new QAction<Brick>();
        public QAction OnLevelWin = new QAction();
        public QAction<Ball> OnBallDied = new QAction<Ball>();
        public QAction<ResourceType, int> OnResourcesChanged = new QAction<ResourceType, int>();
        /// <summary>
        /// When false, RemoveBrick spawns no bonus drops, whatever the brick config allows.
        /// </summary>
        public bool CanDropBonuses = true; 

        [SerializeField] private GameObject _paddleContainer;
        [SerializeField] private GameObject _uiCameraContainer;
        [SerializeField] private PaddleZone _paddleZone;
        [SerializeField] private GameObject _bottomWall;
        [SerializeField] private GameObject _fieldIce;
        /// <summary>
        /// Set in Awake from MapManager.CanShowSpells().
        /// </summary>
        public bool CanShowSpells;
        private LevelConfig _levelConfig;
        private LevelPhase _levelPhase;

        /// <summary>
        /// Incremented by FingerUp each time a paddle draw completes. It lowers the paddle part of
        /// the score.
        /// </summary>
        private int _paddleUseCount = 0;
        /// <summary>
        /// Grows in Update only while the game phase runs unpaused and no win or loss is pending.
        /// </summary>
        private float _playTime = 0f;
        /// <summary>
        /// The finger whose down event passed FingerDown's checks. FingerDrag uses its ray to start
        /// a paddle, and FingerUp clears it once the paddle is complete.
        /// </summary>
        private LeanFinger _touchStartFinger;
        /// <summary>
        /// Pending-outcome flags consumed by Update. The LevelPhase setter clears both on entering
        /// any phase other than Win or Loose.
        /// </summary>
        private bool _gameWin = false;
        private bool _lastBallLost = false;
        /// <summary>
        /// One entry per launch, in launch order. CalculatePoints counts Simple and Fire entries
        /// from it.
        /// </summary>
        private readonly List<BallCategory> _launchedBalls = new List<BallCategory>();
        /// <summary>
        /// Set once in Start from the house data, with 3 used when the house reports 0.
        /// </summary>
        public int MaxBallsAtLevel { get; private set; }

        /// <summary>
        /// Found with FindObjectOfType on first access and then cached. While no such object
        /// exists, each access searches the scene again.
        /// </summary>
        public ComixEffectManager ComixEffectManager =>
            _comixEffectManager ?? (_comixEffectManager = FindObjectOfType<ComixEffectManager>());

        public LevelMessagesManager LevelMessagesManager =>
            _levelMessagesManager ?? (_levelMessagesManager = FindObjectOfType<LevelMessagesManager>());

        public FlyingCameraController FlyingCameraController =>
            _flyingCameraController ?? (_flyingCameraController = FindObjectOfType<FlyingCameraController>());

        public KingDecoration KingDecoration =>
            _kingDecoration ?? (_kingDecoration = FindObjectOfType<KingDecoration>());

        /// <summary>
        /// Start calls Initialize on this field directly. It is filled because OnEnable, which runs
        /// before Start, reads the BallController property.
        /// </summary>
        private BallController _ballController;

        /// <summary>
        /// The same dictionary as the backing field, pre-seeded with four resource types at zero.
        /// Callers can change it.
        /// </summary>
        public Dictionary<ResourceType, int> CollectedResources => _collectedResources;
        public LevelResources MaxLevelResources { get; private set; }

        /// <summary>
        /// Makes InitResourceDrops a one-time distribution once it has actually run.
        /// </summary>
        private bool _resourceDropsInitialized;

        /// <summary>
        /// Found once in Awake, not lazily like the managers above.
        /// </summary>
        public ShakeController ShakeController => _cameraShakeController;
        private ShakeController _cameraShakeController;
        private ComixEffectManager _comixEffectManager;
        private LevelMessagesManager _levelMessagesManager;
        private GameObject FieldIce => _fieldIce;
        private FlyingCameraController _flyingCameraController;
        private KingDecoration _kingDecoration;

        public GameObject BottomWall => _bottomWall;
        public List<BallCategory> LaunchedBalls => _launchedBalls;
        public ComboManager ComboManager => _comboManager ?? (_comboManager = FindObjectOfType<ComboManager>());

        private AbstractSpellController[] _spellControllers;
        private ComboManager _comboManager;

        /// <summary>
        /// Time-scale recovery after an unpause during the game phase. The first unpause uses 1 s,
        /// and each later one is 0.3 s shorter with a floor of 0.1 s: 1, 0.7, 0.4, 0.1, 0.1 and so
        /// on.
        /// </summary>
        private const float MaxUnpauseTime = 1f;
        private const float MinUnpauseTime = 0.1f;
        private const float UnpauseDecreaseTime = 0.3f;
        private const float PauseFactor = 10f;

        /// <summary>
        /// Pauses every BaseSceneObject that exists at the moment of the call. Objects created
        /// afterwards are not paused by it.
        /// </summary>
        public void Pause()
        {
            foreach (var behaviour in FindObjectsOfType<BaseSceneObject>())
            {
                behaviour.Pause();
            }

            Paused = true;
        }

        /// <summary>
        /// Mirrors Pause over the objects present now. Only during the game phase is time scale
        /// eased back in, and each such unpause shortens the next ramp.
        /// </summary>
        public void Unpause()
        {
            foreach (var behaviour in FindObjectsOfType<BaseSceneObject>())
            {
                behaviour.Unpause();
            }

            Paused = false;

            if (LevelPhase == LevelPhase.Game)
            {
                TimeScaleController.TimeScalePauseAndOut("unpause", PauseFactor, _unpauseTime);
                // _unpauseTime is never restored to its maximum after Awake, so the ramp keeps
                // shrinking over the whole level.
                _unpauseTime = Mathf.Max(MinUnpauseTime, _unpauseTime - UnpauseDecreaseTime);
            }
        }

        public bool Paused { get; private set; }

        public AbstractSpellController[] SpellControllers => _spellControllers;

        /// <summary>
        /// Returns the first controller whose spell has the category, or null. It gives the same
        /// result as GetSpellController.
        /// </summary>
        public AbstractSpellController GetSpellControllerByCategory(SpellCategory spellCategory)
        {
            return SpellControllers.FirstOrDefault(c => c.Spell.SpellCategory == spellCategory);
        }

        public BallController BallController =>
            _ballController ?? (_ballController = FindObjectOfType<BallController>());


        /// <summary>
        /// Setting the current value again is a no-op, so listeners are not notified twice and the
        /// game-phase setup does not rerun.
        /// </summary>
        public LevelPhase LevelPhase
        {
            get => _levelPhase;
            set
            {
                if (_levelPhase == value)
                {
                    return;
                }

                _levelPhase = value;
                // Entering any non-terminal phase drops a pending win or loss flag that Update has
                // not handled yet.
                if ((LevelPhase != LevelPhase.Win) && (LevelPhase != LevelPhase.Loose))
                {
                    _lastBallLost = false;
                    _gameWin = false;
                }

                // The game-phase setup runs before listeners hear about the change, so they
                // already see the reapplied bonus.
                if (LevelPhase == LevelPhase.Game)
                {
                    OnGamePhaseStarted();
                }

                OnLevelPhaseChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Clears the paddle bonuses, then reapplies the level's default bonus. If there is none,
        /// it reapplies the last mode recorded by SetBonus(BonusMode). SetBonus returns at once for
        /// None, so nothing is applied when neither is set.
        /// </summary>
        private void OnGamePhaseStarted()
        {
            DisableAllBonusesForPaddle();
            SetBonus(DefaultLevelBonus != BonusMode.None ? DefaultLevelBonus : BonusMode);
            // Reports one spell use to the hint counter for each enabled spell, each time the game
            // phase starts.
            foreach (var spellController in _spellControllers)
            {
                if (spellController.Spell.IsSpellEnabled)
                {
                    MapManager.SpellHintCounterHelper.OnSpellUsedOnLevel(HouseModel.Settings.Id);
                }
            }
        }

        /// <summary>
        /// Found once in Awake. Bonuses, balls, resources and floating text are all taken from and
        /// returned to it.
        /// </summary>
        public PrefabFactory PrefabFactory { get; private set; }
        public Paddle.Paddle Paddle { get; private set; }

        /// <summary>
        /// Starts at MaxBallsAtLevel and drops by one only when the last active ball dies. HasStep
        /// is false once it reaches 0.
        /// </summary>
        public int BallsLeft { get; private set; }

        /// <summary>
        /// Counts balls granted through IncreaseBallCount. While it is nonzero, BallDied skips the
        /// spell-hint ball-death report.
        /// </summary>
        public int AdditionalBall { get; private set; }

        /// <summary>
        /// Raises both counters, so BallsLeft can exceed MaxBallsAtLevel, and IsFirstStep then
        /// stays false.
        /// </summary>
        public void IncreaseBallCount()
        {
            BallsLeft += 1;
            AdditionalBall += 1;
        }

        public LevelConfig LevelConfig =>
            _levelConfig ?? (_levelConfig = FindObjectOfType<LevelConfig>());

        public int PaddleUseCount => _paddleUseCount;

        /// <summary>
        /// Exposes the live list itself, so callers' additions and removals change the level's ball
        /// set directly.
        /// </summary>
        public List<Ball> Balls => _activeBalls ;
        

        /// <summary>
        /// When not None, RemoveBrick spawns no random bonuses, and this mode is reapplied each
        /// time the game phase starts.
        /// </summary>
        public BonusMode DefaultLevelBonus { get; set; }
        public PaddleZone PaddleZone => _paddleZone;
        public LevelStatistic LevelStatistic { get; private set; }

        #region Field Walls

        /// <summary>
        /// Captured once in Awake from the field wall colliders. Later movement of the walls is not
        /// reflected.
        /// </summary>
        public Bounds TopWallBounds { get; private set; }
        public Bounds LeftWallBounds { get; private set; }
        public Bounds RightWallBounds { get; private set; }
        public Bounds BottomWallBounds { get; private set; }

        #endregion

        /// <summary>
        /// Last mode applied successfully through SetBonus(BonusMode). ActivateBonus checks it to
        /// refuse an opposite ball bonus or a second paddle bonus.
        /// </summary>
        private BonusMode BonusMode { get; set; }
        public HouseModel HouseModel { get; private set; }
        public InteractionObjectConsumable Consumable { get; private set; }

        /// <summary>
        /// Points and TotalPoints are assigned only in WaitAndWin. TotalPoints is the combo
        /// manager's result for Points.
        /// </summary>
        public int Points { get; private set; } = 0;

        public int TotalPoints { get; private set; } = 0;

        /// <summary>
        /// True while at least one launch is left.
        /// </summary>
        public bool HasStep()
        {
            return BallsLeft > 0;
        }
        /// <summary>
        /// True only until the first ball is lost, or until IncreaseBallCount lifts BallsLeft above
        /// the maximum.
        /// </summary>
        public bool IsFirstStep()
        {
            return BallsLeft == MaxBallsAtLevel;
        }

        /// <summary>
        /// Sends the exit statistic and leaves the arkanoid music before loading the current
        /// episode. Loading the scene tears this level down.
        /// </summary>
        public void GoToMap()
        {
            MonoSingleton<DevToDevController>.Instance.SendQuantumEndEvent(HouseModel, FinishLevelStatus.Exit);
            MonoSingleton<MusicController>.Instance.ExitFromArkanoid();
            SceneManager.LoadEpisode(SceneManager.CurrentEpisodeId);
        }

        public AbstractSpellController GetSpellController(SpellCategory spellCategory)
        {
            foreach (var spellController in _spellControllers)
            {
                if (spellController.Spell.SpellCategory == spellCategory)
                {
                    return spellController;
                }
            }

            return null;
        }

        /// <summary>
        /// List.Add keeps duplicates, and Remove drops only the first match. GetLevelObjects
        /// returns a copy.
        /// </summary>
        public void AddLevelObject(LevelObject levelObject)
        {
            _levelObjects.Add(levelObject);
        }

        public void RemoveLevelObject(LevelObject levelObject)
        {
            _levelObjects.Remove(levelObject);
        }

        /// <summary>
        /// Each registration restarts the 3 s countdown in Update. The brick-appearance sound
        /// counter is therefore reset 3 s after the last brick was added.
        /// </summary>
        public void AddBrick(Brick brick)
        {
            _timeToReset = 3.0f;
            // Only the four seeded wall categories are counted. A brick in any other category is
            // still registered but not counted.
            if (_bricksCountByProtectiveWallCategory.ContainsKey(brick.BrickConfig.ProtectiveWallCategory))
            {
                _bricksCountByProtectiveWallCategory[brick.BrickConfig.ProtectiveWallCategory]++;
            }

            _bricks.Add(brick);
        }

        /// <summary>
        /// The order matters. Statistics come first, then the bonus and resource drops, then the
        /// category counts, removal and event, and last the win check, which sees the list after
        /// this brick is gone.
        /// </summary>
        public void RemoveBrick(Brick brick)
        {
            LevelStatistic.OnBrickDestroyed();
            // This brick is still in _bricks at this point, so the last brick can also drop a
            // bonus. Drops need the game phase, no default bonus, at least one live ball and
            // permission from both the config and CanDropBonuses.
            if ((LevelPhase == LevelPhase.Game) && DefaultLevelBonus == BonusMode.None && _activeBalls.Any() &&
                _bricks.Any() &&
                brick.BrickConfig.CanDropBonus && CanDropBonuses)
            {
                var bonusMode = brick.BrickConfig.SelectRandomBonusMode(brick);
                // A bonus already active on any ball or on the paddle is not dropped again.
                if (!IsBonusActive(bonusMode))
                {
                    PrefabFactory.InstantiateBonus(bonusMode, brick);
                }
            }

            // A resource is spawned only for bricks that InitResourceDrops gave a drop config, at
            // a fixed height of 3 above the brick's position.
            if (MapManager.CanDropResources() && LevelPhase == LevelPhase.Game &&
                brick.BrickConfig.BrickResourceDropConfig != null)
            {
                var resource = PrefabFactory.InstantiateResource(brick.BrickConfig.BrickResourceDropConfig,
                    new Vector3(brick.transform.position.x, 3f, brick.transform.position.z));

                if (resource != null)
                {
                    // The catch and destroy handlers are attached only when the factory returned
                    // an object. OnResourceDestroyed detaches them again.
                    MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
                        new ResourceAppearedMessage(brick.BrickConfig.BrickResourceDropConfig.Type), 0f);

                    resource.OnResourceCatched += OnResourceCatched;
                    resource.OnResourceDestroyed += OnResourceDestroyed;
                }
            }

            // The decrement is guarded, so a category count never goes below zero, even for a
            // brick removed without being counted.
            if (_bricksCountByProtectiveWallCategory.ContainsKey(brick.BrickConfig.ProtectiveWallCategory)
                && (_bricksCountByProtectiveWallCategory[brick.BrickConfig.ProtectiveWallCategory] > 0))

            {
                _bricksCountByProtectiveWallCategory[brick.BrickConfig.ProtectiveWallCategory]--;
            }


            _bricks.Remove(brick);
            OnBrickDestroyed.Invoke(brick);

            // When bricks remain, nothing more happens. After the last one, the balls are released
            // and all bonuses cleared, and _gameWin lets Update run GameWin next frame.
            if (_bricks.Count > 0)
            {
                return;
            }

            foreach (var ball in _activeBalls)
            {
                ball.Used = false;
                DisableAllBonusesForBall(ball);
            }

            DisableAllBonusesForPaddle();
            _gameWin = true;
        }

        /// <summary>
        /// The resource type must be one of the four seeded keys, because += reads the entry first.
        /// Listeners receive the new running total, not the amount just caught.
        /// </summary>
        private void OnResourceCatched(Resource resource)
        {
            CollectedResources[resource.ResourceType] += resource.ResourceCount;
            OnResourcesChanged.Invoke(resource.ResourceType, CollectedResources[resource.ResourceType]);
        }

        /// <summary>
        /// Detaches both handlers so that events raised later by that resource object do not reach
        /// this level.
        /// </summary>
        private void OnResourceDestroyed(Resource resource)
        {
            resource.OnResourceDestroyed -= OnResourceDestroyed;
            resource.OnResourceCatched -= OnResourceCatched;

        }

        /// <summary>
        /// Returns a copy, so a caller can loop over it while RemoveBrick changes the live list.
        /// </summary>
        public Brick[] GetBricks()
        {
            return _bricks.ToArray();
        }

        public LevelObject[] GetLevelObjects()
        {
            return _levelObjects.ToArray();
        }

        /// <summary>
        /// True only for a seeded category that still has at least one counted brick.
        /// </summary>
        public bool HasProtectiveWallBrick(ProtectiveWallCategory category)
        {
            return _bricksCountByProtectiveWallCategory.ContainsKey(category) &&
                   _bricksCountByProtectiveWallCategory[category] > 0;
        }

        /// <summary>
        /// Unlike the BonusMode overload, a success here does not change the recorded BonusMode.
        /// </summary>
        public bool SetBonus(BaseBonus baseBonus)
        {
            return ActivateBonus(baseBonus);
        }

        /// <summary>
        /// Looks up the prefab for the mode and records the mode only if activation succeeds. A
        /// refused mode leaves the previous one in place.
        /// </summary>
        public void SetBonus(BonusMode bonusMode)
        {
            if (bonusMode == BonusMode.None)
            {
                return;
            }

            bool bonusSet = ActivateBonus(PrefabFactory.GetBonusPrefab(bonusMode));
            if (!bonusSet)
            {
                return;
            }

            BonusMode = bonusMode;
        }

        /// <summary>
        /// Checks on the XZ plane only, with strict bounds. The lower edge is the paddle zone's
        /// minimum z, not the bottom wall. With Left.min.x = -6, Right.max.x = 6, Top.max.z = 10
        /// and zone min z = -8, a point at (6, y, 0) is outside and (5.9, y, -7.9) is inside.
        /// </summary>
        public bool IsObjectInField(Vector3 pos)
        {
            var minX = LeftWallBounds.min.x;
            var maxX = RightWallBounds.max.x;
            var maxZ = TopWallBounds.max.z;
            var minZ = PaddleZone.Bounds.min.z;
            return (pos.x > minX && pos.x < maxX && pos.z < maxZ && pos.z > minZ);
        }

        /// <summary>
        /// Caches the scene services, collects every spell present now, reads the wall bounds from
        /// the parent's Field children and loads the house for the current level id. The parent
        /// must have the children Field/Top, Left, Right and Bottom, each with a BoxCollider.
        /// </summary>
        private void Awake()
        {
            _unpauseTime = MaxUnpauseTime;
            PrefabFactory = FindObjectOfType<PrefabFactory>();
            Paddle = _paddleContainer.GetComponent<Paddle.Paddle>();
            _cameraShakeController = FindObjectOfType<ShakeController>();
            _resourceDropsInitialized = false;
            // _spells is filled only here, so DisableAllSpells affects only the spells present at
            // Awake.
            foreach (var spell in FindObjectsOfType<BaseSpell>())
            {
                _spells.Add(spell);
            }

            _spellControllers = FindObjectsOfType<AbstractSpellController>();
            // The resource panel starts hidden.
            FindObjectOfType<ResourceController>().Hide();

            this._playTime = 0f;
            LevelStatistic = new LevelStatistic();

            #region Field Walls

            TopWallBounds = transform.parent.Find("Field/Top").GetComponent<BoxCollider>().bounds;
            LeftWallBounds = transform.parent.Find("Field/Left").GetComponent<BoxCollider>().bounds;
            RightWallBounds = transform.parent.Find("Field/Right").GetComponent<BoxCollider>().bounds;
            BottomWallBounds = transform.parent.Find("Field/Bottom").GetComponent<BoxCollider>().bounds;

            #endregion

            CanShowSpells = MapManager.CanShowSpells();

            // Consumable is read from the house right away, so the house must exist for the
            // current level id.
            HouseModel = MapManager.GetHouseById(SceneManager.CurrentLevelId);
            Consumable = HouseModel.Consumable;
        }

        /// <summary>
        /// Subscriptions are paired one-to-one with the unsubscriptions in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            LeanTouch.OnFingerDown += FingerDown;
            LeanTouch.OnFingerSet += FingerDrag;
            LeanTouch.OnFingerUp += FingerUp;
            // Reading BallController here fills _ballController, which Start uses directly.
            BallController.OnBallSelected += BallSelected;
            BallController.OnBallLaunched += BallLaunched;

            Shared.Scripts.Game.Player.OnBonusCountIncreased += BonusCountIncreased;
        }

        /// <summary>
        /// Enters the intro phase, sets up the ball counts, registers the comic start effect and
        /// distributes the resource drops.
        /// </summary>
        private void Start()
        {
            LevelPhase = LevelPhase.Intro;
            MonoSingleton<MusicController>.Instance.EnterToArkanoid();
            MaxBallsAtLevel = HouseModel.GetBallsCount();

            // A house that reports zero balls gets three.
            if (MaxBallsAtLevel == 0)
            {
                MaxBallsAtLevel = 3;
            }

            BallsLeft = MaxBallsAtLevel;
            AdditionalBall = 0;

            _uiCameraContainer.SetActive(true);
            // The quest manager receives this level before any brick can be destroyed in play.
            MonoSingleton<QuestController>.Instance.QuestManager.InitLevel(this);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new EnterToLevelMessage(HouseModel.Settings.Id));

            // Uses the bricks registered so far. If none can drop resources, it returns without
            // setting its once-only flag.
            InitResourceDrops();
            AdvertisingManager.OnLevelEnter();

            // The comic start effect is queued as a level message. When it completes, the phase
            // moves to ball selection and only then is the message system told it is done.
            LevelMessagesManager.Register(LevelMessageType.ComixEffect, onComplete =>
            {
                ComixEffectManager.ShowStart(() => { LevelPhase = LevelPhase.SelectBall;
                    onComplete.Invoke();
                });
            });

            // The level-up statistic is sent only for level 0 of the house.
            if (HouseModel.Level == 0)
            {
                StartCoroutine(SendStatisticOnLevelStart(HouseModel));
            }

            _ballController.Initialize();
            ActivateFreeWallOnStart();
            MonoSingleton<DevToDevController>.Instance.SendNpe_LevelOpened(HouseModel.Settings.Id);
        }


        /// <summary>
        /// An unlimited-distance raycast against the "Raycast" layer only. Its hit point is where
        /// the paddle is drawn.
        /// </summary>
        private bool IsFloorHitted(out RaycastHit raycastHit, Ray ray)
        {
            return Physics.Raycast(ray, out raycastHit, Mathf.Infinity,
                TouchHelper.LayerMaskByName("Raycast"));
        }

        /// <summary>
        /// Gives free wall charges only on the first completion attempt of level 0, and only if the
        /// house settings grant a positive count.
        /// </summary>
        private void ActivateFreeWallOnStart()
        {
            if (HouseModel.TimesCompleted != 0 || HouseModel.Level != 0 ||
                HouseModel.Settings.FreeWall <= 0)
            {
                return;
            }

            // Every wall spell that is not already enabled receives the tutorial charges.
            foreach (var spellController in SpellControllers)
            {
                if (spellController.Spell.SpellCategory == SpellCategory.Wall && !spellController.Spell.IsSpellEnabled)
                {
                    ((WallSpell) spellController.Spell).ActivateForTutorial(HouseModel.Settings.FreeWall);
                }
            }
        }

        /// <summary>
        /// Counted down in Update, and set back to 3 s by every AddBrick.
        /// </summary>
        private float _timeToReset = 3f;
        private float _unpauseTime = MaxUnpauseTime;
        private readonly List<BaseSpell> _spells = new List<BaseSpell>();
        private readonly List<Ball> _activeBalls = new List<Ball>();
        private readonly List<Brick> _bricks = new List<Brick>();
        private readonly List<LevelObject> _levelObjects = new List<LevelObject>();

        /// <summary>
        /// Live counts of bricks per protective wall category, used by HasProtectiveWallBrick. Only
        /// these four keys exist.
        /// </summary>
        private readonly Dictionary<ProtectiveWallCategory, int> _bricksCountByProtectiveWallCategory =
            new Dictionary<ProtectiveWallCategory, int>
            {
                {ProtectiveWallCategory.Blue, 0},
                {ProtectiveWallCategory.Purple, 0},
                {ProtectiveWallCategory.DarkBlue, 0},
                {ProtectiveWallCategory.DarkPurple, 0}
            };

        /// <summary>
        /// Running totals of caught resources per type. On a win, WaitAndWin overwrites Coin with
        /// the house's full coin amount.
        /// </summary>
        private readonly Dictionary<ResourceType, int> _collectedResources = new Dictionary<ResourceType, int>
        {
            {ResourceType.Elixir, 0},
            {ResourceType.Wood, 0},
            {ResourceType.Crystal, 0},
            {ResourceType.Coin, 0}
        };

        /// <summary>
        /// A pending loss outranks a win, because the win branch needs _lastBallLost to be false.
        /// Play time grows only when neither is pending, the phase is game and the level is not
        /// paused.
        /// </summary>
        private void Update()
        {
            if (_gameWin && !_lastBallLost)
            {
                GameWin();
            }
            else if (_lastBallLost)
            {
                LastBallLost();
            }
            else if (!Paused && LevelPhase == LevelPhase.Game)
            {
                _playTime += Time.deltaTime;
            }

            // Once the countdown crosses zero it stays non-positive, so the sound counter resets
            // once until the next AddBrick.
            if (_timeToReset > 0f)
            {
                _timeToReset -= Time.deltaTime;
                if (_timeToReset <= 0f)
                {
                    BrickAnimator.BricksAppearanceSoundCounter = 0f;
                }
            }
        }

        /// <summary>
        /// Runs after all Update calls, so WallHited holds a wall only within the frame in which it
        /// was hit.
        /// </summary>
        private void LateUpdate()
        {
            foreach (var ball in Balls)
            {
                ball.WallHited = null;
            }
        }

        /// <summary>
        /// Tells the player object the level is exiting, then detaches every handler added in
        /// OnEnable.
        /// </summary>
        private void OnDisable()
        {
            Shared.Scripts.Game.Player.OnLevelExit();
            BallController.OnBallSelected -= BallSelected;
            BallController.OnBallLaunched -= BallLaunched;

            Shared.Scripts.Game.Player.OnBonusCountIncreased -= BonusCountIncreased;

            LeanTouch.OnFingerDown -= FingerDown;
            LeanTouch.OnFingerSet -= FingerDrag;
            LeanTouch.OnFingerUp -= FingerUp;
        }

        /// <summary>
        /// A bonus-count increase immediately selects that ball category. The last argument is true
        /// only for free prizes.
        /// </summary>
        private void BonusCountIncreased(BallCategory category, BonusIncreaseType type, int count)
        {
            BallController.SelectBall(category, true, type == BonusIncreaseType.FreePrize);
        }

        /// <summary>
        /// Shuffles the drop-capable bricks and gives each droppable resource a block of
        /// bricksInRow bricks. With 10 bricks and 2 resources, bricksInRow is 5. A first resource
        /// worth 3 (less than 5) goes whole to brick 0. A second worth 12 gives bricks 5 to 9
        /// floor(12/5) = 2 each, and the last brick gets 12 - 2*4 = 4.
        /// </summary>
        private void InitResourceDrops()
        {
            if (_resourceDropsInitialized)
            {
                return;
            }

            // MaxLevelResources is set even when no brick can drop, so callers can read it
            // afterwards.
            MaxLevelResources = HouseModel.GetLevelResources();
            var bricks = _bricks.Where(brick => brick.BrickConfig.CanDropResource).ToArray();
            if (!bricks.Any())
            {
                return;
            }

            var dropableResources = MaxLevelResources.GetDropableResource(bricks.Length);
            // Both operands are integers, so the division already truncates. 7 bricks and 2
            // resources give 3.
            var bricksInRow = Mathf.FloorToInt(bricks.Length / dropableResources.Count);

            // Shuffling randomizes which bricks carry drops. Each block starts at resourceIndex *
            // bricksInRow in the shuffled order.
            bricks.Shuffle();
            var resourceIndex = 0;
            foreach (var dropableResource in dropableResources)
            {
                // A small amount, or blocks of one brick, puts the whole amount on the block's
                // first brick.
                if (dropableResource.Value < bricksInRow || bricksInRow == 1)
                {
                    var config = bricks[resourceIndex * bricksInRow].BrickConfig;
                    config.BrickResourceDropConfig = new BrickResourceDropConfig
                    {
                        Type = dropableResource.Key,
                        Count = dropableResource.Value
                    };
                }
                else
                {
                    // Every brick in the block gets the floor share, and the last one takes the
                    // remainder, so the block adds up to the full amount.
                    var rangeCount = Mathf.FloorToInt(dropableResource.Value / (float) bricksInRow);
                    for (var i = 0; i < bricksInRow; i++)
                    {
                        var bricksIndex = resourceIndex * bricksInRow + i;
                        var config = bricks[bricksIndex].BrickConfig;
                        config.BrickResourceDropConfig = new BrickResourceDropConfig
                        {
                            Type = dropableResource.Key,
                            Count = (i == (bricksInRow - 1))
                                ? (dropableResource.Value - rangeCount * (bricksInRow - 1))
                                : rangeCount
                        };
                    }
                }

                resourceIndex++;
            }

            // Set only after a full distribution, so later calls do not overwrite the brick
            // configs.
            _resourceDropsInitialized = true;
        }

        /// <summary>
        /// Clears the field at the end of a level. Balls and paddle are marked unused, bonuses are
        /// destroyed at once, active resources are deactivated and paddle bullets are destroyed.
        /// </summary>
        private void DestroySceneObjects()
        {
            foreach (var ball in Balls)
            {
                ball.Used = false;
            }

            if (Paddle != null)
            {
                Paddle.Used = false;
            }

            foreach (var bonus in PrefabFactory.InstantiatedBonuses)
            {
                bonus.ImmediateBonusDestroy();
            }

            // The resources are only deactivated, and they stay in the factory's list.
            for (var i = 0; i < PrefabFactory.ActiveResources.Count; i++)
            {
                PrefabFactory.ActiveResources[i].gameObject.SetActive(false);
            }

            DestroyAllPaddleBullets();
        }

        /// <summary>
        /// Switches to Win, which keeps the flags, and collects every active resource before
        /// DestroySceneObjects deactivates them. It then clears _gameWin so Update does not win
        /// again, plays the win audio and finishes in WaitAndWin.
        /// </summary>
        private void GameWin()
        {
            LevelPhase = LevelPhase.Win;
            for (var i = 0; i < PrefabFactory.ActiveResources.Count; i++)
            {
                PrefabFactory.ActiveResources[i].Collect();
            }

            DestroySceneObjects();
            _gameWin = false;
            MonoSingleton<MusicController>.Instance.Win();
            RuntimeManager.PlayOneShot(_extraballWinparty);
            RuntimeManager.PlayOneShot(_levelWinHappyMusic);
            WaitAndWin();
        }

        /// <summary>
        /// Switches to Loose and clears the field. The lost statistics and message are sent by
        /// GameLost, which this method does not call.
        /// </summary>
        private void LastBallLost()
        {
            LevelPhase = LevelPhase.Loose;
            DestroySceneObjects();
            _lastBallLost = false;
        }

        /// <summary>
        /// Records the level end as a loss with the accumulated play time, queues the lost message
        /// and sends the loss statistics.
        /// </summary>
        public void GameLost()
        {
            LevelStatistic.OnLevelEnd(false, _playTime, HouseModel.Settings.Id, HouseModel.TimesCompleted, HouseModel.Level);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
                new LevelLostMessage(HouseModel.Settings.Id), 0f);
            StartCoroutine(SendStatisticLooseEvent(HouseModel));
        }

        /// <summary>
        /// Records the win, releases the balls and paddle, and sets coins to the house's full coin
        /// amount rather than what was caught. It then scores the level, sends statistics and the
        /// complete message, and notifies listeners and the hint counter.
        /// </summary>
        private void WaitAndWin()
        {
            LevelStatistic.OnLevelEnd(true, _playTime, HouseModel.Settings.Id, HouseModel.TimesCompleted, HouseModel.Level);

            foreach (var ball in Balls)
            {
                ball.Used = false;
            }

            if (Paddle != null)
            {
                Paddle.Used = false;
            }

            CollectedResources[ResourceType.Coin] = HouseModel.GetLevelResources().Coin;

            // Points must be set before the combo manager turns it into TotalPoints.
            Points = CalculatePoints();
            TotalPoints = ComboManager.CalculatePoints(Points);

            StartCoroutine(SendStatisticWinEvent(HouseModel));

            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
                new LevelCompleteMessage(HouseModel.Settings.Id, TotalPoints, false), 0f);
            
            OnLevelWin.Invoke();
            MapManager.SpellHintCounterHelper.OnLevelWin(HouseModel.Settings.Id);
        }

        /// <summary>
        /// Each of these coroutines does its work before its single yield. Unity runs a started
        /// coroutine up to its first yield at once, so the statistics go out during the
        /// StartCoroutine call.
        /// </summary>
        private IEnumerator<bool?> SendStatisticOnLevelStart(HouseModel houseModel)
        {
            MonoSingleton<DevToDevController>.Instance.SendLevelUp(houseModel.Settings.Id);
            yield return true;
        }
        private IEnumerator<bool?> SendStatisticWinEvent(HouseModel houseModel)
        {
            MonoSingleton<DevToDevController>.Instance.SendQuantumEndEvent(houseModel, FinishLevelStatus.True);
            MonoSingleton<DevToDevController>.Instance.SendItemReceivedEvent(houseModel, FinishLevelStatus.True, CollectedResources);
            MonoSingleton<DevToDevController>.Instance.SendLevelStatsEvent(LevelStatistic);
            yield return true;
        }

        private IEnumerator<bool?> SendStatisticLooseEvent(HouseModel houseModel)
        {
            MonoSingleton<DevToDevController>.Instance.SendQuantumEndEvent(houseModel, FinishLevelStatus.False);
            MonoSingleton<DevToDevController>.Instance.SendLevelStatsEvent(LevelStatistic);
            yield return true;
        }

        /// <summary>
        /// Each part is rounded to an integer. With the defaults, 40 s of play gives 50 - 20 = 30,
        /// 8 paddle draws give 50 - 4 = 46, and 5 Simple launches (capped at 3) plus 1 Fire launch
        /// give 50 - 1.5 - 0.5 = 48, for 124 in total.
        /// </summary>
        private int CalculatePoints()
        {
            // The time and paddle parts never drop below 1. After 100 s of play, 50 - 50 = 0
            // becomes 1.
            var timeScoreBonus = Mathf.RoundToInt(_maxPointsForTime - _coefficientForTime * _playTime);
            timeScoreBonus = timeScoreBonus >= 1 ? timeScoreBonus : 1;

            var paddleScoreBonus = Mathf.RoundToInt(_maxPointsFoPaddle - _coefficientForPaddle * PaddleUseCount);
            paddleScoreBonus = paddleScoreBonus >= 1 ? paddleScoreBonus : 1;

            // Only the first three launches of each category count, so the ball part cannot fall
            // below 50 - 1.5 - 1.5 = 47 with the defaults.
            var simpleBalls = _launchedBalls.Count(b => b == BallCategory.Simple);
            simpleBalls = simpleBalls <= 3 ? simpleBalls : 3;

            var fireBalls = _launchedBalls.Count(b => b == BallCategory.Fire);
            fireBalls = fireBalls <= 3 ? fireBalls : 3;

            var ballsScoreBonus = Mathf.RoundToInt(_maxPointsFoBalls - simpleBalls * _coefficientForSimpleBalls -
                                                   fireBalls * _coefficientFoFireBalls);
            return timeScoreBonus + paddleScoreBonus + ballsScoreBonus;
        }

        /// <summary>
        /// Ignores touches over GUI or when drawing is not allowed. A new floor touch releases a
        /// paddle still marked used, and the finger is kept for FingerDrag to start the next
        /// paddle.
        /// </summary>
        private void FingerDown(LeanFinger finger)
        {
            if (finger.IsOverGui || !ReadyToDrawPaddle())
            {
                return;
            }

            if (IsFloorHitted(out _, finger.GetRay()) && Paddle.Used)
            {
                Paddle.Used = false;
            }

            _touchStartFinger = finger;
        }

        /// <summary>
        /// Does two things. It starts a paddle when none is in use and the remembered finger's ray
        /// hits the floor inside the zone, and it extends an unfinished paddle toward the finger,
        /// pinned to the zone border when the finger leaves the zone.
        /// </summary>
        private void FingerDrag(LeanFinger finger)
        {
            // Frames without finger movement do nothing.
            if (finger.ScreenDelta == Vector2.zero || !ReadyToDrawPaddle())
            {
                return;
            }

            if (!Paddle.Used && _touchStartFinger != null &&
                IsFloorHitted(out var raycastHit, _touchStartFinger.GetRay()))
            {
                if (PaddleZone.IsInsideZone(raycastHit.point))
                {
                    Paddle.Used = true;
                    Paddle.PressDown(raycastHit.point);
                }
            }

            // Runs in the same call that may just have started the paddle, so the first movement
            // also extends it.
            if (Paddle.Used && !Paddle.IsCompleted())
            {
                // If the current ray misses the floor layer, the paddle is left as it is for this
                // frame.
                if (!IsFloorHitted(out var floorRaycastHit, finger.GetRay()))
                {
                    return;
                }

                if (PaddleZone.IsInsideZone(floorRaycastHit.point))
                {
                    Paddle.PressMove(floorRaycastHit.point);
                }
                else
                {
                    var paddlePosition = new Vector2(Paddle.Origin.x, Paddle.Origin.z);
                    var touchPosition = new Vector2(floorRaycastHit.point.x, floorRaycastHit.point.z);
                    Vector2 p1 = default(Vector2), p2 = default(Vector2);

                    // The edge is chosen by checking top, bottom, right, then left, so a touch
                    // past a corner uses the top or bottom edge. With the zone x in [-5, 5] and z
                    // in [-10, -2], a touch at (8, 0) picks the right edge x = 5, while (8, 3)
                    // picks the top edge z = -2.
                    if (floorRaycastHit.point.z > _paddleZone.Bounds.max.z)
                    {
                        p1 = new Vector2(_paddleZone.Bounds.min.x, _paddleZone.Bounds.max.z);
                        p2 = new Vector2(_paddleZone.Bounds.max.x, _paddleZone.Bounds.max.z);
                    }
                    else if (floorRaycastHit.point.z < _paddleZone.Bounds.min.z)
                    {
                        p1 = new Vector2(_paddleZone.Bounds.min.x, _paddleZone.Bounds.min.z);
                        p2 = new Vector2(_paddleZone.Bounds.max.x, _paddleZone.Bounds.min.z);
                    }
                    else if (floorRaycastHit.point.x > _paddleZone.Bounds.max.x)
                    {
                        p1 = new Vector2(_paddleZone.Bounds.max.x, _paddleZone.Bounds.max.z);
                        p2 = new Vector2(_paddleZone.Bounds.max.x, _paddleZone.Bounds.min.z);
                    }
                    else if (floorRaycastHit.point.x < _paddleZone.Bounds.min.x)
                    {
                        p1 = new Vector2(_paddleZone.Bounds.min.x, _paddleZone.Bounds.max.z);
                        p2 = new Vector2(_paddleZone.Bounds.min.x, _paddleZone.Bounds.min.z);
                    }

                    // The paddle end is placed where the line from the paddle origin to the touch
                    // meets the chosen edge, at the origin's height.
                    var interPoint = ArkanoidMath.LineIntersectionPoint(paddlePosition, touchPosition, p1, p2);
                    var worldInterPoint = new Vector3(interPoint.x, Paddle.Origin.y, interPoint.y);
                    Paddle.PressMove(worldInterPoint);
                }
            }
        }

        /// <summary>
        /// Only during the game or win phase, with the ball selector closed and a paddle being
        /// drawn but not finished.
        /// </summary>
        private void FingerUp(LeanFinger finger)
        {
            if ((LevelPhase != LevelPhase.Game && LevelPhase != LevelPhase.Win) || BallController.IsOpened ||
                !Paddle.Used || Paddle.IsCompleted())
            {
                return;
            }

            // PressUp may or may not complete the paddle. Only a completed paddle counts toward
            // the score and clears the remembered finger.
            Paddle.PressUp();

            if (Paddle.IsCompleted())
            {
                _paddleUseCount++;
                _touchStartFinger = null;
            }
        }

        /// <summary>
        /// Takes floating text from the factory and gives it a callback that returns it to the
        /// factory through SetFloatingText.
        /// </summary>
        public void SpawnFloatingText(string text, Vector3 spawnPosition, bool isNumericText = false)
        {
            var floatingText = PrefabFactory.GetFloatingText();

            floatingText.Init(spawnPosition, text, () => PrefabFactory.SetFloatingText(floatingText), isNumericText);
            floatingText.Spawn();
        }

        /// <summary>
        /// Places the selected ball, asleep, at the start position. The first list slot is reused
        /// when its category matches, and otherwise it is swapped for a new one from the factory.
        /// </summary>
        private void BallSelected(BallCategory ballCategory, Vector3 startPosition)
        {
            if (ballCategory == BallCategory.None)
            {
                return;
            }

            // Selecting a ball with no bricks left during selection counts as a win without a
            // launch.
            if (!_bricks.Any() && LevelPhase == LevelPhase.SelectBall)
            {
                _gameWin = true;
                return;
            }

            bool isNewBall = false;
            Ball ball;
            // The old ball is unsubscribed before it goes back to the factory, so its later death
            // events do not reach BallDied.
            if (!Balls.Any() || Balls[0].Category != ballCategory)
            {
                isNewBall = true;
                if (Balls.Any())
                {
                    Balls[0].OnDied -= BallDied;
                    PrefabFactory.SetBall(Balls[0]);
                    Balls.Remove(Balls[0]);
                }

                ball = PrefabFactory.GetBall(ballCategory);
                ball.OnDied += BallDied;
                ball.Spawn(startPosition, Vector3.forward);
                
                
            }
            else
            {
                ball = Balls[0];
            }

            // Resting state for the selection screen: unused, asleep, facing forward, effects off.
            // Any paddle in use is released.
            ball.Used = false;
            ball.Sleeping = true;
            ball.Position = startPosition;
            ball.Direction = Vector3.forward;
            ball.IsVisualEffectEanble = false;
            Paddle.Used = false;

            // A new ball joins the list only after it is set up, so Balls[0] refers to it from
            // then on.
            if (isNewBall)
            {
                Balls.Add(ball);
            }
        }

        /// <summary>
        /// Records the launch for scoring and closes the selector. It then reuses Balls[0] when the
        /// category matches or takes a new ball from the factory, and spawns it moving in the
        /// launch direction.
        /// </summary>
        private void BallLaunched(BallCategory ballCategory, Vector3 ballDirection, Vector3 startPosition)
        {
            _launchedBalls.Add(ballCategory);
            BallController.IsOpened = false;
            Ball ball;

            if (!Balls.Any() || Balls[0].Category != ballCategory)
            {
                if (Balls.Any())
                {
                    Balls[0].OnDied -= BallDied;
                    PrefabFactory.SetBall(Balls[0]);
                    Balls.Remove(Balls[0]);
                }

                ball = PrefabFactory.GetBall(ballCategory);
                ball.OnDied += BallDied;
            }
            else
            {
                ball = Balls[0];
            }

            // Spawn runs on both paths, so even a reused ball is placed again at the start
            // position with the new direction.
            ball.Spawn(startPosition, ballDirection);
            ball.Used = true;
            ball.IsVisualEffectEanble = true;
            ball.UpdateAnimation("Idle");
            if (Paddle != null && Paddle.Used)
            {
                Paddle.Used = false;
            }
            MonoSingleton<MusicController>.Instance.OnBallStart();
        }

        /// <summary>
        /// Every dying ball loses its bonuses, leaves the list, is unsubscribed and goes back to
        /// the factory. The steps below run only when it was the last active ball.
        /// </summary>
        private void BallDied(Ball ball)
        {
            // Ball deaths are reported to the hint counter only while no extra balls have been
            // granted.
            if (AdditionalBall == 0)
                MapManager.SpellHintCounterHelper.OnBallDied(HouseModel.Settings.Id);

            DisableAllBonusesForBall(ball);
            Balls.Remove(ball);
            ball.Used = false;
            ball.OnDied -= BallDied;
            PrefabFactory.SetBall(ball);

            // With 3 balls on the field, the first two deaths cost nothing, and the third takes
            // BallsLeft from, say, 3 to 2.
            if (Balls.Count > 0)
            {
                return;
            }

            BallsLeft -= 1;
            OnBallDied.Invoke(ball);
            DisableAllBonusesForPaddle();
            // The ExtraBalls flag is cleared here because DisableAllBonusesForPaddle resets only
            // the three paddle bonus flags.
            Paddle.ActiveBonuses[BonusMode.ExtraBalls] = false;
            DisableAllSpells();
            DestroyAllPaddleBullets();
            foreach (var ballItem in Balls)
            {
                ballItem.Used = false;
            }

            Paddle.Rope.IsHitted = false;
            Paddle.Used = false;
            Paddle.Sticky = false;
            Paddle.Shooting = false;
            Paddle.Speed = 0f;
            BallController.IsOpened = true;

            // With no steps left, Update ends the level next frame. Otherwise the phase moves to
            // BallDied and the loss music plays.
            if (!HasStep())
            {
                _lastBallLost = true;
            }
            else
            {
                LevelPhase = LevelPhase.BallDied;
                MonoSingleton<MusicController>.Instance.BallLoose();
            }

            // Level messages run in both cases, after the phase has been updated.
            LevelMessagesManager.Run();
        }

        /// <summary>
        /// Drawing is allowed in play phases other than Intro, Win, Loose and SelectBall, but only
        /// with at least one ball, the level unpaused and the selector closed. It is also allowed
        /// in Win while _gameWin is still pending.
        /// </summary>
        private bool ReadyToDrawPaddle()
        {
            return ((LevelPhase != LevelPhase.Intro) && (LevelPhase != LevelPhase.Win) &&
                    (LevelPhase != LevelPhase.Loose) && (LevelPhase != LevelPhase.SelectBall)
                    && (Balls.Count > 0) &&
                    ((Paused == false) && (BallController.IsOpened == false))) ||
                   ((LevelPhase == LevelPhase.Win) && _gameWin);
        }

        /// <summary>
        /// TryGetValue leaves the flag false for a missing key, so a bonus absent from a dictionary
        /// counts as inactive.
        /// </summary>
        private bool IsBonusActive(BonusMode bonusMode)
        {
            foreach (var ball in Balls)
            {
                ball.ActiveBonuses.TryGetValue(bonusMode, out var active);
                if (active)
                {
                    return true;
                }
            }

            Paddle.ActiveBonuses.TryGetValue(bonusMode, out var paddleActive);
            return paddleActive;
        }

        /// <summary>
        /// Returns false when nothing was applied. Ball bonuses come in opposing pairs that cancel
        /// on each ball. ExtraBalls spawns a fan of balls. Paddle bonuses exclude one another.
        /// </summary>
        private bool ActivateBonus(BaseBonus baseBonus)
        {
            if (baseBonus == null)
            {
                return false;
            }

            // && binds tighter than ||. Activation is refused whenever no bricks remain, and in
            // the Game or BallDied phase also when no ball is active.
            if (((LevelPhase == LevelPhase.Game) || (LevelPhase == LevelPhase.BallDied)) &&
                !_activeBalls.Any() ||
                !_bricks.Any())
            {
                return false;
            }

            // The same bonus is never stacked while it is active on any ball or on the paddle.
            if (IsBonusActive(baseBonus.BonusMode))
            {
                return false;
            }

            switch (baseBonus.BonusMode)
            {
                case BonusMode.BigBall:
                    // Refused while the recorded mode is the opposite bonus. Each case casts the
                    // bonus to its concrete type, so the prefab must be that type.
                    if (BonusMode == BonusMode.SmallBall)
                    {
                        return false;
                    }

                    var big = (BigBallBuff) baseBonus;
                    RuntimeManager.PlayOneShot(_bonusTakeBigball);
                    foreach (var ball in Balls)
                    {
                        // A ball that has the opposite bonus only loses it and returns to normal
                        // size and damage. With one small ball and one normal ball, BigBall makes
                        // the first normal and the second big.
                        if (ball.ActiveBonuses[BonusMode.SmallBall])
                        {
                            ball.ActiveBonuses[BonusMode.SmallBall] = false;
                            ball.RadiusBuffMultiplier = 1;
                            ball.DamageBuffMultiplier = 1;
                        }
                        else
                        {
                            ball.ActiveBonuses[BonusMode.BigBall] = true;
                            ball.RadiusBuffMultiplier = big.radiusMultiplier;
                            ball.DamageBuffMultiplier = big.damageMultiplier;
                        }
                    }

                    return true;
                case BonusMode.SmallBall:
                    if (BonusMode == BonusMode.BigBall)
                    {
                        return false;
                    }

                    var small = (SmallBallDebuff) baseBonus;
                    RuntimeManager.PlayOneShot(_bonusTakeSmallball);
                    foreach (var ball in Balls)
                    {
                        if (ball.ActiveBonuses[BonusMode.BigBall])
                        {
                            ball.ActiveBonuses[BonusMode.BigBall] = false;
                            ball.RadiusBuffMultiplier = 1;
                            ball.DamageBuffMultiplier = 1;
                        }
                        else
                        {
                            ball.ActiveBonuses[BonusMode.SmallBall] = true;
                            ball.RadiusBuffMultiplier = small.radiusMultiplier;
                            ball.DamageBuffMultiplier = small.damageMultiplier;
                        }
                    }

                    return true;
                case BonusMode.QuickBall:
                    if (BonusMode == BonusMode.SlowBall)
                    {
                        return false;
                    }

                    var quick = (QuickBallDebuff) baseBonus;
                    RuntimeManager.PlayOneShot(_bonusTakeQuickball);
                    foreach (var ball in Balls)
                    {
                        if (ball.ActiveBonuses[BonusMode.SlowBall])
                        {
                            ball.ActiveBonuses[BonusMode.SlowBall] = false;
                            ball.SpeedBuffMultiplier = 1f;
                            ball.BonusSlowDownEffect.SetActive(false);
                        }
                        else
                        {
                            ball.ActiveBonuses[BonusMode.QuickBall] = true;
                            ball.SpeedBuffMultiplier = quick.speedMultiplier;
                            ball.BonusSpeedUpEffect.SetActive(true);
                        }
                    }

                    return true;
                case BonusMode.SlowBall:
                    if (BonusMode == BonusMode.QuickBall)
                    {
                        return false;
                    }

                    var slow = (SlowBallBuff) baseBonus;
                    RuntimeManager.PlayOneShot(_bonusTakeSlowball);
                    foreach (var ball in Balls)
                    {
                        if (ball.ActiveBonuses[BonusMode.QuickBall])
                        {
                            ball.ActiveBonuses[BonusMode.QuickBall] = false;
                            ball.SpeedBuffMultiplier = 1f;
                            ball.BonusSpeedUpEffect.SetActive(false);
                        }
                        else
                        {
                            ball.ActiveBonuses[BonusMode.SlowBall] = true;
                            ball.BonusSlowDownEffect.SetActive(true);
                            ball.SpeedBuffMultiplier = slow.speedMultiplier;
                        }
                    }

                    return true;
                // The extra balls start where a randomly chosen active ball is and are not checked
                // against the recorded mode.
                case BonusMode.ExtraBalls:
                    var extra = (ExtraBallsBuff) baseBonus;
                    RuntimeManager.PlayOneShot(_bonusTakeExtraball);
                    int count = extra.numberOfBalls;
                    // Random.Range with integers excludes the upper bound, so the index is always
                    // a valid slot.
                    var basisBall = Balls[UnityEngine.Random.Range(0, Balls.Count)];
                    var basisBallObject = basisBall.gameObject;
                    // The start heading in degrees combines the basis ball's position angle on the
                    // XZ plane with the angle between (1, 1, 1) and its direction.
                    float startAngle =
                        Mathf.Atan2(basisBallObject.transform.position.z, basisBallObject.transform.position.x) *
                        -Mathf.Rad2Deg + Vector3.Angle(Vector3.one, basisBall.Direction);
                    // The balls are spread evenly around a full circle. Three balls get headings
                    // a, a + 120 and a + 240.
                    float angleStep = 360f / count;

                    for (int i = 0; i < count; i++)
                    {
                        var ball = PrefabFactory.GetBall(BallCategory.Simple);
                        ball.OnDied += BallDied;
                        // Balls grows inside the outer loop, so each new ball also ignores
                        // collisions with the new balls spawned before it.
                        foreach (var ballItem in Balls)
                        {
                            Physics.IgnoreCollision(ball.Collider, ballItem.Collider);
                        }

                        var direction = new Vector3(Mathf.Cos(startAngle * Mathf.Deg2Rad), 0f, Mathf.Sin(startAngle * Mathf.Deg2Rad));
                        direction.y = 0;
                        ball.IsAdditionalBall = true;
                        ball.Spawn(basisBall.Position, direction);
                        ball.Used = true;
                        ball.IsVisualEffectEanble = true;
                        ball.UpdateAnimation("Idle");
                        ball.Sleeping = false;
                        startAngle += angleStep;
                        Balls.Add(ball);
                    }

                    // The ExtraBalls flag stays set until the last ball dies, and the recorded
                    // mode is then requested again through SetBonus.
                    Paddle.ActiveBonuses[BonusMode.ExtraBalls] = true;
                    SetBonus(BonusMode);
                    return true;

                case BonusMode.FallingPaddle:
                    // Refused when a different mode is recorded. Only one paddle bonus can be
                    // active, because applying one first clears the others.
                    if (BonusMode != BonusMode.FallingPaddle && BonusMode != BonusMode.None)
                    {
                        return false;
                    }

                    if (Paddle.ActiveBonuses[BonusMode.FallingPaddle] == false)
                    {
                        DisableAllBonusesForPaddle();
                        Paddle.ActiveBonuses[BonusMode.FallingPaddle] = true;
                        var falling = (FallingPaddleDebuff) baseBonus;
                        // The current speed is saved so that DisableAllBonusesForPaddle can
                        // restore it.
                        Paddle.PreviousSpeed = Paddle.Speed;
                        Paddle.Speed = falling.Speed;
                        Paddle.IcePath = true;
                        FieldIce.SetActive(true);
                    }

                    return true;
                case BonusMode.ShootingPaddle:
                    if (BonusMode != BonusMode.ShootingPaddle && BonusMode != BonusMode.None)
                    {
                        return false;
                    }

                    if (Paddle.ActiveBonuses[BonusMode.ShootingPaddle] == false)
                    {
                        DisableAllBonusesForPaddle();
                        Paddle.ActiveBonuses[BonusMode.ShootingPaddle] = true;
                        RuntimeManager.PlayOneShot(_bonusTakeShootingpaddle);
                        Paddle.Shooting = true;
                    }

                    return true;
                case BonusMode.StickyPaddle:
                    if (BonusMode != BonusMode.StickyPaddle && BonusMode != BonusMode.None)
                    {
                        return false;
                    }

                    if (Paddle.ActiveBonuses[BonusMode.StickyPaddle] == false)
                    {
                        DisableAllBonusesForPaddle();
                        Paddle.ActiveBonuses[BonusMode.StickyPaddle] = true;
                        RuntimeManager.PlayOneShot(_bonusTakeStickypaddle);

                        Paddle.Sticky = true;
                    }

                    return true;
            }

            // Modes without a case are never applied.
            return false;
        }

        /// <summary>
        /// Deactivates the spells collected in Awake.
        /// </summary>
        private void DisableAllSpells()
        {
            foreach (var spell in _spells)
            {
                spell.Deactivate();
            }
        }

        /// <summary>
        /// Searches the whole scene on each call and destroys every bullet found.
        /// </summary>
        private void DestroyAllPaddleBullets()
        {
            var bullets = UnityEngine.Object.FindObjectsOfType<BulletPaddle>();
            foreach (var bullet in bullets)
            {
                UnityEngine.Object.Destroy(bullet.gameObject);
            }
        }

        /// <summary>
        /// Hides the ice field even without a paddle. Speed goes back to PreviousSpeed, and any
        /// stuck ball is released before Sticky is cleared.
        /// </summary>
        private void DisableAllBonusesForPaddle()
        {
            FieldIce.SetActive(false);
            if (Paddle != null)
            {
                Paddle.Shooting = false;
                Paddle.Speed = Paddle.PreviousSpeed;
                Paddle.IcePath = false;
                Paddle.UnstickBall();
                Paddle.Sticky = false;
                Paddle.ActiveBonuses[BonusMode.FallingPaddle] = false;
                Paddle.ActiveBonuses[BonusMode.ShootingPaddle] = false;
                Paddle.ActiveBonuses[BonusMode.StickyPaddle] = false;
            }
        }

        /// <summary>
        /// Resets the ball's four ball-bonus flags, its radius, damage and speed multipliers to 1,
        /// and both speed effects.
        /// </summary>
        private void DisableAllBonusesForBall(Ball ball)
        {
            ball.ActiveBonuses[BonusMode.SmallBall] = false;
            ball.ActiveBonuses[BonusMode.BigBall] = false;
            ball.ActiveBonuses[BonusMode.QuickBall] = false;
            ball.ActiveBonuses[BonusMode.SlowBall] = false;
            ball.RadiusBuffMultiplier = 1;
            ball.DamageBuffMultiplier = 1;
            ball.SpeedBuffMultiplier = 1f;
            ball.BonusSpeedUpEffect.SetActive(false);
            ball.BonusSlowDownEffect.SetActive(false);
        }
    }
}
