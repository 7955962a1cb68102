/*
 * Creates and recycles the level's game objects. Bricks and level objects are cloned fresh by tag,
 * and bonuses are cloned with at most one live per mode. Balls, clash balls, bullet paddles,
 * floating texts and resources are pooled in queues: a get dequeues an inactive instance or clones
 * a prefab. Paddles, clash balls and resources come back on their own through a destroy event the
 * factory subscribes to on each get. Balls and floating texts must be handed back with SetBall or
 * SetFloatingText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Balls.Enums;
using Welvalin.Bricks;
using Welvalin.Bricks.LevelObjects;
using Welvalin.BuffsDebuffs;
using Welvalin.BuffsDebuffs.Bonuses;
using Welvalin.Enums;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Resources.Scripts;
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Paddle;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Save.Configs;
using Welvalin.UI;
using UnityEngine;

namespace Welvalin.Shared.Scripts
{
    public class PrefabFactory : MonoBehaviour
    {
        [SerializeField] private BrickPrefab[] _bricks;
        [SerializeField] private LevelObjectPrefab[] _levelObjects;
        [SerializeField] private BonusPrefab[] _bonuses;
        [SerializeField] private BallPrefab[] _ballPrefabs;
        [SerializeField] private FloatingText _resourceFloatingTextPrefab;
        [SerializeField] private BallAnimation _simpleBallPrefab;
        [SerializeField] private GameObject _bricKing;
        [SerializeField] private ClashBall _clashSimpleBall;
        [SerializeField] private ClashBall _clashFireBall;
        [SerializeField] private BulletPaddle _bulletPaddle;
        /// <summary>
        /// Scene instances that seed the resource pool; the first one is also the template cloned,
        /// under its own parent, when the pool runs dry, so the array needs at least one element.
        /// </summary>
        [SerializeField] private Resource[] _preInstantiatedResourcePrefabs;

        private Dictionary<string, GameObject> _prefabs;
        private Arkanoid.UI.UiController _uiController;
        private readonly List<Resource> _activeResources = new List<Resource>();
        private readonly List<Bonus> _instantiatedBonuses = new List<Bonus>();

        /// <summary>
        /// Only Simple and Fire have queues, so getting any other category through these
        /// dictionaries throws KeyNotFoundException from the indexer.
        /// </summary>
        private readonly Dictionary<BallCategory, Queue<ClashBall>> _instantiatedClashes =
            new Dictionary<BallCategory, Queue<ClashBall>>
            {
                {BallCategory.Simple, new Queue<ClashBall>()},
                {BallCategory.Fire, new Queue<ClashBall>()},
            };

        private readonly Dictionary<BallCategory, Queue<Ball>> _instatiateBalls =
            new Dictionary<BallCategory, Queue<Ball>>
            {
                {BallCategory.Simple, new Queue<Ball>()},
                {BallCategory.Fire, new Queue<Ball>()},
            };

        private readonly Queue<FloatingText> _instantiateFloatingTexts = new Queue<FloatingText>();
        private readonly Queue<BulletPaddle> _instantiatedBulletPaddles = new Queue<BulletPaddle>();
        private readonly Queue<Resource> _instantiatedResources = new Queue<Resource>();

        /// <summary>
        /// Both properties hand out the live lists, so callers see additions and removals as they
        /// happen.
        /// </summary>
        public List<Resource> ActiveResources => _activeResources;
        public List<Bonus> InstantiatedBonuses => _instantiatedBonuses;

        private void Awake()
        {
            // Pre-placed resources enter the pool in array order and are dequeued in that same
            // order.
            for (var i = 0; i < _preInstantiatedResourcePrefabs.Length; i++)
            {
                _instantiatedResources.Enqueue(_preInstantiatedResourcePrefabs[i]);
            }
        }

        public BallAnimation GetEndLevelPanelSimpleBall()
        {
            return Instantiate(_simpleBallPrefab);
        }

        public GameObject GetEndLevelPanelKing()
        {
            return Instantiate(_bricKing);
        }

        public BulletPaddle InstantiateBulletPaddle(Vector3 position)
        {
            var bulletPaddle = _instantiatedBulletPaddles.Any()
                ? _instantiatedBulletPaddles.Dequeue()
                : Instantiate(_bulletPaddle).GetComponent<BulletPaddle>();
            bulletPaddle.SetLocation(position);
            bulletPaddle.gameObject.SetActive(true);
            // The handler is attached on every get and detached in OnBulledPaddleDestroy, so a
            // reused paddle never holds it twice and returns to the pool once per destroy.
            bulletPaddle.OnDestroyed += OnBulledPaddleDestroy;
            return bulletPaddle;
        }

        private void OnBulledPaddleDestroy(BulletPaddle bulletPaddle)
        {
            bulletPaddle.gameObject.SetActive(false);
            bulletPaddle.OnDestroyed -= OnBulledPaddleDestroy;
            _instantiatedBulletPaddles.Enqueue(bulletPaddle);
        }

        public void InstantiateClashBall(BallCategory ballCategory, Vector3 position)
        {
            ClashBall clashBall;
            // A recycled clash ball is re-activated here; a new clone keeps whatever active state
            // its prefab has.
            if (_instantiatedClashes[ballCategory].Any())
            {
                clashBall = _instantiatedClashes[ballCategory].Dequeue();
                clashBall.gameObject.SetActive(true);
            }
            else
            {
                // Any category other than Simple clones the fire prefab.
                clashBall = ballCategory == BallCategory.Simple
                    ? Instantiate(_clashSimpleBall).GetComponent<ClashBall>()
                    : Instantiate(_clashFireBall).GetComponent<ClashBall>();
            }

            clashBall.OnDestroyed += OnClashBallDestroy;
            clashBall.SetLocation(position);
        }

        private void OnClashBallDestroy(ClashBall clashBall)
        {
            clashBall.gameObject.SetActive(false);
            clashBall.OnDestroyed -= OnClashBallDestroy;
            if (!_instantiatedClashes.ContainsKey(clashBall.BallCategory))
            {
                Debug.LogError("No key in Clashes queue: " + clashBall.BallCategory);
            }

            // Returned balls go to the queue for their own category, so the next get of that
            // category reuses them.
            _instantiatedClashes[clashBall.BallCategory].Enqueue(clashBall);
        }

        public BrickConfig InstantiateBrick(string brickTag)
        {
            // First throws InvalidOperationException when no entry has the tag. The prefab is
            // deactivated before cloning so the clone starts inactive and its components don't run
            // Awake or OnEnable until the caller activates it.
            var brickPrefab = _bricks.First(b => b.Tag == brickTag).Prefab;
            brickPrefab.SetActive(false);
            return Instantiate(brickPrefab).GetComponent<BrickConfig>();
        }

        public LevelObjectConfig InstantiateLevelObject(string levelObjectTag)
        {
            var levelObjectPrefab = _levelObjects.First(b => b.Tag == levelObjectTag).Prefab;
            levelObjectPrefab.SetActive(false);
            return Instantiate(levelObjectPrefab).GetComponent<LevelObjectConfig>();
        }

        public Resource InstantiateResource(BrickResourceDropConfig dropConfig, Vector3 position)
        {
            var instantiatedPrefab = _instantiatedResources.Any()
                ? _instantiatedResources.Dequeue()
                : Instantiate(_preInstantiatedResourcePrefabs[0],
                    _preInstantiatedResourcePrefabs[0].transform.parent);
            if (instantiatedPrefab == null)
                return null;

            var resource = instantiatedPrefab.GetComponent<Resource>();
            resource.Init(dropConfig.Type, dropConfig.Count, position);
            resource.OnResourceDestroyed += OnResourceDestroyed;
            resource.gameObject.SetActive(true);
            // Tracked until its destroy event, which detaches the handler, deactivates it, removes
            // it from ActiveResources and puts it back in the pool.
            _activeResources.Add(resource);

            return resource;
        }

        private void OnResourceDestroyed(Resource resource)
        {
            resource.OnResourceDestroyed -= OnResourceDestroyed;
            resource.gameObject.SetActive(false);
            _activeResources.Remove(resource);
            _instantiatedResources.Enqueue(resource);
        }

        public void InstantiateBonus(BonusMode bonusMode, Vector3 position)
        {
            // Only one bonus per mode may be live: while a bonus of this mode is in the list, the
            // call does nothing. Entries leave the list through OnBonusDestroyed.
            foreach (var bonus in _instantiatedBonuses)
            {
                if (bonus.Mode == bonusMode)
                    return;
            }

            var instantiatedBonus = Instantiate(GetBonusPrefab(bonusMode));
            if (instantiatedBonus == null)
                return;
            var bonusTransform = instantiatedBonus.transform;
            // Rotation is zeroed and scale set to 1 whatever the prefab carries.
            bonusTransform.position = position;
            bonusTransform.localEulerAngles = Vector3.zero;
            bonusTransform.localScale = Vector3.one;

            instantiatedBonus.Body.SetActive(true);
            instantiatedBonus.Bonus.OnBonusDestroyed += OnBonusDestroyed;
            _instantiatedBonuses.Add(instantiatedBonus.Bonus);
        }

        public void InstantiateBonus(BonusMode bonusMode, Brick brick)
        {
            // Drops at the brick's x and z with height fixed at 3, e.g. a brick at (4, 0, -2)
            // gives a bonus at (4, 3, -2).
            InstantiateBonus(bonusMode, new Vector3(brick.Transform.position.x, 3, brick.Transform.position.z));
        }

        private void OnBonusDestroyed(Bonus bonus)
        {
            _instantiatedBonuses.Remove(bonus);
        }

        public Ball GetBall(BallCategory category)
        {
            var instantiateBall = _instatiateBalls[category].Any()
                ? _instatiateBalls[category].Dequeue()
                : Instantiate(_ballPrefabs.First(b => b.BallCategory == category).Prefab);
            instantiateBall.gameObject.SetActive(true);
            // Reset on every get so a recycled ball never keeps IsAdditionalBall from its previous
            // use.
            instantiateBall.IsAdditionalBall = false;
            return instantiateBall;
        }

        public void SetBall(Ball ball)
        {
            ball.gameObject.SetActive(false);

            // Balls of a category without a queue are only deactivated and not kept.
            if (_instatiateBalls.ContainsKey(ball.Category))
                _instatiateBalls[ball.Category].Enqueue(ball);
        }

        /// <summary>
        /// Floating texts come back only through SetFloatingText; one that is never returned is
        /// never reused.
        /// </summary>
        public FloatingText GetFloatingText()
        {
            var floatingText = _instantiateFloatingTexts.Any()
                ? _instantiateFloatingTexts.Dequeue()
                : Instantiate(_resourceFloatingTextPrefab);
            floatingText.gameObject.SetActive(true);
            return floatingText;
        }

        public void SetFloatingText(FloatingText floatingText)
        {
            floatingText.gameObject.SetActive(false);
            _instantiateFloatingTexts.Enqueue(floatingText);
        }

        public BaseBonus GetBonusPrefab(BonusMode bonusMode)
        {
            // The first matching entry wins; null when the mode has no configured prefab.
            for (var i = 0; i < _bonuses.Length; i++)
            {
                if (_bonuses[i].BonusMode == bonusMode)
                {
                    return _bonuses[i].Prefab;
                }
            }

            return null;
        }

        /// <summary>
        /// Inspector pair mapping a ball category to its prefab, read by GetBall.
        /// </summary>
        [Serializable]
        public struct BallPrefab
        {
            public BallCategory BallCategory;
            public Ball Prefab;
        }

        [Serializable]
        public struct BonusPrefab
        {
            public BonusMode BonusMode;
            public BaseBonus Prefab;
        }

        /// <summary>
        /// Tag-to-prefab pairs searched by InstantiateLevelObject and InstantiateBrick; only the
        /// first entry with a tag is ever used.
        /// </summary>
        [Serializable]
        public struct LevelObjectPrefab
        {
            public string Tag;
            public GameObject Prefab;
        }

        [Serializable]
        public struct BrickPrefab
        {
            public string Tag;
            public GameObject Prefab;
        }
    }
}
