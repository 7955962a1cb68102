/*
 * Runs a chain-lightning attack over randomly chosen bricks of the level. StartLighting slows game
 * time, picks up to a requested number of bricks with particular tags, spawns one chain component
 * per brick under a shared group id, and starts a looping sound. When the last component of a
 * chain reports activation, a coroutine waits, damages every brick of that group and resets it. A
 * level phase change away from Game resets all groups at once. _isRunning blocks a second start
 * until ResetSpell clears it, and the sound instance created in Start is the one every stop path
 * uses.
 */
using DigitalRuby.ThunderAndLightning;
using FMODUnity;
using Welvalin.App;
using Welvalin.Arkanoid;
using Welvalin.Bricks;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Managers;
using Welvalin.Shared.Scripts;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Spells
{
    public class LightingSpell : MonoBehaviour
    {
        /// <summary>
        /// Local offset, in the brick's own space, at which each chain spot is placed above its
        /// brick.
        /// </summary>
        private static readonly Vector3 PointPosition = new Vector3(0f, 5f, 0f);
        #region Fields

        [SerializeField] private float _delayBeforeNextChainActivate;
        [SerializeField] private float _pauseFactor = 3;
        [SerializeField] private float _pauseTime = 1;
        [SerializeField] private float _unpauseTime = 1;
        [SerializeField] private float _delayBeforeFinish;
        [SerializeField] private LightingSpellComponent _lightingSpellChainSpotPrefab;
        [SerializeField] private LightningBoltPathScript _lightningBoltPath;
        [SerializeField] private GameObject _firstPointGameObject;
        [SerializeField] private GameObject _uiObject;
        [SerializeField] private float _uiObjectTimer = 2;
        private LightingSpellComponent _lastLightingSpellComponent;
        /// <summary>
        /// Set by StartLighting and cleared only in ResetSpell; while true, further StartLighting
        /// calls are ignored.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Copied from the StartLighting arguments; FindBricks reads the limit and
        /// WaitAndFinishSpell applies the damage.
        /// </summary>
        private int _maxBricksCount;
        private int _pureDamage;
        private Arkanoid.Level _level;

        private Vector3 _startPointFixedPosition;

        #endregion

        #region PurteDIJob

        private DG.Tweening.Sequence _slowndownTimeSequence;
        private List<Brick> _targetBricks = new List<Brick>();
        /// <summary>
        /// Chain components keyed by group id, which is the instance id of the first target brick.
        /// A finish or reset then touches only one chain's components, or all of them when
        /// ResetSpell gets the key 0.
        /// </summary>
        private readonly Dictionary<int, List<LightingSpellComponent>> _lightingSpellComponentsByGroup =
            new Dictionary<int, List<LightingSpellComponent>>();

        private DG.Tweening.Sequence _slowdownFixedDeltatimeSequence;

        [SerializeField] [EventRef] private string _lightingEffectLoop = "event:/Spells/combo_lighting_loop";
        private FMOD.Studio.EventInstance _lightningSoundEffect;
        [SerializeField] [EventRef] private string _slowdownEffect = "event:/UI/lightning_comix_effect";

        /// <summary>
        /// Found on first use and cached; OnEnable and OnDisable go through it to subscribe and
        /// unsubscribe.
        /// </summary>
        public Arkanoid.Level Level => _level ??= FindObjectOfType<Arkanoid.Level>();

        /// <summary>
        /// Order matters: the time slow-down and the UI flash happen before the target search, so
        /// they run even when no brick qualifies. In that case AddLightingComponentToBricks calls
        /// ResetSpell at once, which kills the slow-down and stops the sound just started.
        /// </summary>
        public void StartLighting(int bricksCount, int pureDamage)
        {
            if (_isRunning)
            {
                return;
            }

            StartSlowTimeEffect();

            if (_uiObject != null)
            {
                _uiObject.SetActive(true);
                // Hides the UI object after _uiObjectTimer seconds through the coroutine manager,
                // however long the spell itself lasts.
                CoroutineManager.RunWithDelay(()=> { _uiObject.SetActive(false); }, _uiObjectTimer);
            }

            _isRunning = true;
            _maxBricksCount = bricksCount;
            _pureDamage = pureDamage;
            _targetBricks = FindBricks();
            _lightningSoundEffect.start();
            AddLightingComponentToBricks(_targetBricks);
        }

        private void OnEnable()
        {
            Level.OnLevelPhaseChanged += LevelOnOnLevelPhaseChanged;
        }

        /// <summary>
        /// Disables the bolt path until a chain exists, moves the first point to its horizontal
        /// start, and creates the looping sound instance that StartLighting and the stop calls use.
        /// </summary>
        private void Start()
        {
            _lightningBoltPath.enabled = false;
            _firstPointGameObject.transform.position = UpdateFirstPointStartPosition();
            _lightningSoundEffect = RuntimeManager.CreateInstance(_lightingEffectLoop);
        }

        private void OnDestroy()
        {
            _lightningSoundEffect.clearHandle();
        }

        /// <summary>
        /// Unsubscribes from phase changes and fades out the loop if it is still playing.
        /// </summary>
        private void OnDisable()
        {
            Level.OnLevelPhaseChanged -= LevelOnOnLevelPhaseChanged;
            FMOD.Studio.PLAYBACK_STATE state;
            _lightningSoundEffect.getPlaybackState(out state);
            if (state == FMOD.Studio.PLAYBACK_STATE.PLAYING)
            {
                _lightningSoundEffect.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }

        /// <summary>
        /// Any phase other than Game ends a running spell early through a full reset. A pending
        /// WaitAndFinishSpell then finds its group gone and deals no damage.
        /// </summary>
        private void LevelOnOnLevelPhaseChanged(LevelPhase levelPhase)
        {
            if (levelPhase == LevelPhase.Game || !_isRunning)
            {
                return;
            }
            ResetSpell();
        }

        private void StartSlowTimeEffect()
        {
            // Uses the key "lightning" so ResetSpell can cancel this time-scale effect with the
            // same key.
            TimeScaleController.TimeScaleInOut("lightning", _pauseFactor, _pauseTime, _unpauseTime);
            RuntimeManager.PlayOneShot(_slowdownEffect);
        }

        private List<Brick> FindBricks()
        {
            List<Brick> result = new List<Brick>();

            var bricks = Level.GetBricks();

            for (int i = 0; i < bricks.Length; i++)
            {
                if (bricks[i].CompareTag("SimpletonBrickUnit1")
                    || bricks[i].CompareTag("SimpletonBrickUnit2")
                    || bricks[i].CompareTag("SimpletonBrickUnit4")
                    || bricks[i].CompareTag("SimpletonBrickUnit5")
                    || bricks[i].CompareTag("ShieldBrick"))
                {
                    result.Add(bricks[i]);
                }
            }

            // Caps the pick at the bricks available: with 12 matching bricks and a limit of 5,
            // five are taken; with 3 matching and a limit of 8, all three are. The list is
            // shuffled first, so the pick is random.
            var elementsToTake = _maxBricksCount <= result.Count ? _maxBricksCount : result.Count;
            result.Shuffle();
            result = result.Take(elementsToTake).ToList();

            return result;
        }

        /// <summary>
        /// Takes only the x of the tagged start point's RectTransform and keeps the current y and
        /// z. Without the tag or a RectTransform, the position stays as it is.
        /// </summary>
        private Vector3 UpdateFirstPointStartPosition()
        {
            var startPoint = GameObject.FindGameObjectWithTag("ComboLightingStartPoint");
            if (startPoint == null)
            {
                return _firstPointGameObject.transform.position;
            }
            var startPointRect = startPoint.GetComponent<RectTransform>();
            if (startPointRect != null)
            {
                var position = startPointRect.transform.position;
                return new Vector3(position.x,
                    _firstPointGameObject.transform.position.y,
                    _firstPointGameObject.transform.position.z);
            }
            return _firstPointGameObject.transform.position;
        }

        private void AddLightingComponentToBricks(List<Brick> targetBricks)
        {
            // No targets: everything is reset at once, so the spell is not left running with no
            // chain to finish it.
            if (targetBricks.Count == 0)
            {
                ResetSpell();
                return;
            }

            _lightningBoltPath.enabled = true;
            // Every chain component receives this same list, whose first entry is the fixed start
            // point.
            _lightningBoltPath.LightningPath = new ReorderableList_GameObject
            {
                List = new List<GameObject> { _firstPointGameObject },
            };

            // Two chains share a dictionary key only if they start on the same brick.
            var groupId = targetBricks[0].GetInstanceID();
            _lightingSpellComponentsByGroup[groupId] = new List<LightingSpellComponent>();

            for (var i = 0; i < targetBricks.Count; i++)
            {
                var isFinish = i == (targetBricks.Count - 1);
                // Activation delays grow linearly: with a step of 0.2 s, three components get 0.2,
                // 0.4 and 0.6 s.
                var delay = (i + 1) * _delayBeforeNextChainActivate;

                GameObject chainElement = Instantiate(_lightingSpellChainSpotPrefab.gameObject);
                var lightingSpellComponent = chainElement.GetComponent<LightingSpellComponent>();
                lightingSpellComponent.Init(this, delay, isFinish, groupId, targetBricks[i]);

                _lightingSpellComponentsByGroup[groupId].Add(lightingSpellComponent);
                if (isFinish)
                {
                    // Only the last component is subscribed, so the finish runs once per chain.
                    lightingSpellComponent.OnLastChainElementActivated += OnLastChainElementActivated;
                }

                // Parenting to the brick makes the spot follow it; local position, rotation and
                // scale are then set relative to the brick.
                chainElement.transform.parent = targetBricks[i].Transform;
                chainElement.transform.localPosition = PointPosition;
                chainElement.transform.localEulerAngles = Vector3.zero;
                chainElement.transform.localScale = Vector3.one;

                lightingSpellComponent.Run(_lightningBoltPath.LightningPath.List);
            }
        }

        private void OnLastChainElementActivated(int groupId)
        {
            StartCoroutine(WaitAndFinishSpell(_delayBeforeFinish, groupId));
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so the wait stretches while the slow-down is active. If
        /// the group was already reset, the coroutine ends without dealing damage. Bricks that read
        /// as null are skipped.
        /// </summary>
        private IEnumerator WaitAndFinishSpell(float delay, int groupId)
        {
            yield return new WaitForSeconds(delay);

            if (!_lightingSpellComponentsByGroup.TryGetValue(groupId, out var lightingSpellComponents))
            {
                yield break;
            }

            for (int i = 0; i < lightingSpellComponents.Count; i++)
            {
                if (lightingSpellComponents[i].Brick != null)
                {
                    lightingSpellComponents[i].Brick.CauseDamage(_pureDamage, true);
                }
            }

            _lightningSoundEffect.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

            ResetSpell(groupId);
        }

        /// <summary>
        /// A groupId of 0 selects every group. The keys are copied to an array first because
        /// entries are removed inside the loop. After the groups are cleared, the whole spell is
        /// reset whichever group was passed: the bolt path goes off, _isRunning is cleared, the
        /// time-scale effect is killed, and the sound fades out if it is playing.
        /// </summary>
        private void ResetSpell(int groupId = 0)
        {
            var keys = groupId != 0 ? new[] { groupId } : _lightingSpellComponentsByGroup.Keys.ToArray();

            for (var i = 0; i < keys.Length; i++)
            {
                if (!_lightingSpellComponentsByGroup.TryGetValue(keys[i], out var lightingSpellComponents))
                {
                    continue;
                }

                for (int j = 0; j < lightingSpellComponents.Count; j++)
                {
                    lightingSpellComponents[j].OnLastChainElementActivated -= OnLastChainElementActivated;
                    lightingSpellComponents[j].gameObject.SetActive(false);
                    Destroy(lightingSpellComponents[j].gameObject);
                }

                _lightingSpellComponentsByGroup.Remove(keys[i]);
            }

            _lightningBoltPath.enabled = false;
            _isRunning = false;

            TimeScaleController.Kill("lightning");

            FMOD.Studio.PLAYBACK_STATE state;
            _lightningSoundEffect.getPlaybackState(out state);
            if (state == FMOD.Studio.PLAYBACK_STATE.PLAYING)
            {
                _lightningSoundEffect.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }

        #endregion
    }
}
