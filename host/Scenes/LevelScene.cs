using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Lean.Touch;
using Paddle;
using UnityEngine;
using UnityEngine.StandIn;
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.InfoCard;
using Welvalin.Arkanoid.LevelMessages;
using Welvalin.Arkanoid.Replay;
using Welvalin.Arkanoid.UI;
using Welvalin.Arkanoid.UI.Camera;
using Welvalin.Arkanoid.UI.ComixEffects;
using Welvalin.ArkanoidLevel.InfoCard;
using Welvalin.Balls.Enums;
using Welvalin.Bricks;
using Welvalin.Bricks.Animations;
using Welvalin.Bricks.Behaviours;
using Welvalin.Bricks.Enums;
using Welvalin.Bricks.King;
using Welvalin.Bricks.LevelObjects;
using Welvalin.BuffsDebuffs;
using Welvalin.BuffsDebuffs.Bonuses;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.EndLevelPanel;
using Welvalin.Enums;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Resources.Scripts;
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Paddle;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Save.Configs;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Balls;
using Welvalin.UI.Arkanoid.Bricks;
using Welvalin.UI.Arkanoid.Combo;
using Welvalin.UI.Arkanoid.Pause;
using Welvalin.UI.Arkanoid.Spells;
using Welvalin.UI.Shop;
using static Welvalin.Host.Wiring;
using GameLevel = Welvalin.Arkanoid.Level;
using BrickViewBase = Welvalin.Bricks.BrickView.BrickView;
using SpellShopPanel = Welvalin.BuySpellPanel.BuySpellPanel;
using BuyTurnPanel = Welvalin.BuyBallPanel.BuyTurnPanel;
using DestroyBrick = Welvalin.Bricks.DestroyBrick.DestroyBrick;
using ShieldBrickDestroy = Welvalin.Bricks.DestroyBrick.ShieldBrickDestroy;
using EndPanel = Welvalin.EndLevelPanel.EndLevelPanel;
using LevelPaddle = Welvalin.Paddle.Paddle;

namespace Welvalin.Host.Scenes
{
    // "Empty": the Arkanoid level (LevelConfig builds the bricks of Data/Levels/Level<house>_<1|b> through PrefabFactory).
    // World: x to the right, z up the screen; the field is x -8..8, z -14..14; the paddle is drawn in PaddleZone.
    public static partial class LevelSceneBuilder
    {
        public const string Name = "Empty";
        public const string WallsPath = "Level/Bricks/Prefabs/Walls/";
        public static readonly Vector3 BallStart = new Vector3(0f, 0f, -6f);
        public static readonly Bounds Field = new Bounds(Vector3.zero, new Vector3(16f, 2f, 28f));
        public static readonly Bounds Zone = new Bounds(new Vector3(0f, 0f, -10f), new Vector3(16f, 2f, 6f));
        public static readonly Vector3 BrickSize = new Vector3(2f, 1f, 1f);

        // Bricks by the tag the level data names: the brick component and its name (the info cards' key).
        public static readonly Dictionary<string, (Type Type, BrickName Name)> Bricks = new Dictionary<string, (Type, BrickName)>
        {
            ["SimpletonBrickUnit1"] = (typeof(SimpletonBrick), BrickName.Simple1),
            ["SimpletonBrickUnit2"] = (typeof(SimpleBrick2), BrickName.Simple2),
            ["SimpletonBrickUnit4"] = (typeof(SimpletonBrick), BrickName.Simple4),
            ["SimpletonBrickUnit5"] = (typeof(SimpleBrick5), BrickName.Simple5),
            ["ShieldBrick"] = (typeof(ShieldBrick), BrickName.Shield),
            ["BreederBrick"] = (typeof(BreederBrick), BrickName.Breeder),
            ["KingBrick"] = (typeof(KingBrick), BrickName.None)
        };

        // Level objects by tag.
        public static readonly Dictionary<string, Type> LevelObjects = new Dictionary<string, Type>
        {
            ["BombBrick"] = typeof(BombObject),
            ["CannonBrick"] = typeof(CannonObject),
            ["WagonBrick"] = typeof(WagonObject)
        };

        public static readonly Dictionary<BonusMode, Type> Bonuses = new Dictionary<BonusMode, Type>
        {
            [BonusMode.BigBall] = typeof(BigBallBuff),
            [BonusMode.SmallBall] = typeof(SmallBallDebuff),
            [BonusMode.QuickBall] = typeof(QuickBallDebuff),
            [BonusMode.SlowBall] = typeof(SlowBallBuff),
            [BonusMode.ExtraBalls] = typeof(ExtraBallsBuff),
            [BonusMode.FallingPaddle] = typeof(FallingPaddleDebuff),
            [BonusMode.ShootingPaddle] = typeof(ShootingPaddleBuff),
            [BonusMode.StickyPaddle] = typeof(StickyPaddleBuff)
        };

        // Wiring a prefab needs beyond the plain brick / level object, by tag (the root object is passed).
        public static readonly Dictionary<string, Action<GameObject>> Extra = new Dictionary<string, Action<GameObject>>
        {
            ["SimpletonBrickUnit4"] = Movable,
            ["SimpletonBrickUnit5"] = ArmorAura,
            ["ShieldBrick"] = Shield,
            ["BreederBrick"] = go => Set(go.GetComponent<BreederBrick>(), "_breederBrickUnitPrefab", MakeBrick(BreederUnitTag, typeof(BreederBrickUnit), BrickName.BreederChild).GetComponent<BreederBrickUnit>()),
            [BreederUnitTag] = BreederUnit,
            ["KingBrick"] = King,
            ["CannonBrick"] = Cannon,
            ["WagonBrick"] = Wagon
        };

        // The level's modal panels.
        public static readonly Dictionary<Type, ModalPanelType> Modals = new Dictionary<Type, ModalPanelType>
        {
            [typeof(EndPanel)] = ModalPanelType.EndLevel,
            [typeof(PauseModal)] = ModalPanelType.Pause,
            [typeof(UseSpellPanel)] = ModalPanelType.UseSpell,
            [typeof(BuyTurnPanel)] = ModalPanelType.BuyTurnPanel,
            [typeof(SpellShopPanel)] = ModalPanelType.BuySpellPanel,
            [typeof(BuyFireBuffModal)] = ModalPanelType.BuyFireBuffModal,
            [typeof(ShopPanel)] = ModalPanelType.ShopPanel,
            [typeof(ChestPopup)] = ModalPanelType.ChestPopup
        };

        public static void Register()
        {
            KeepNull.Add("Brick._brickArmor");
            Engine.RegisterPrefab(WallsPath + "ProtectiveWall", Engine.Prefab(() =>
            {
                var go = new GameObject("ProtectiveWall") { tag = "ProtectiveWall" };
                go.AddComponent<Animator>();
                go.AddComponent<WallConfig>();
                Add<ProtectiveWall>(go);
                return go;
            }));
            Engine.RegisterPrefab(WallsPath + WallSectionTag, Engine.Prefab(() => MakeWallSection(WallSectionTag)));
            Panels.Extra[typeof(EndPanel)] = p => EndLevel((EndPanel)p);
            Panels.Extra[typeof(SpellShopPanel)] = p => Set(p, "_buySpellButtons", Enumerable.Range(1, 3).Select(n =>
                Make<Welvalin.BuySpellPanel.BuySpellButton>("pack" + n, p.transform, b => Set(b, "_button", Button("buyButton", b.transform)))).ToArray());
            RegisterExtras();
            Engine.RegisterClip("ComboLevel", "Rotate", "ComboToScores_Rotate", ClipLength);
            Scene(Name, Build);
        }

        private static void Build()
        {
            var camera = MakeCamera();
            var arkanoid = Node("Arkanoid").transform;
            var field = Node("Field", arkanoid).transform;
            Wall("Top", field, new Vector3(0f, 0f, Field.max.z + 0.5f), new Vector3(Field.size.x + 2f, 2f, 1f));
            Wall("Left", field, new Vector3(Field.min.x - 0.5f, 0f, 0f), new Vector3(1f, 2f, Field.size.z));
            Wall("Right", field, new Vector3(Field.max.x + 0.5f, 0f, 0f), new Vector3(1f, 2f, Field.size.z));
            var bottom = Node("Bottom", field, new Vector3(0f, 0f, Field.min.z - 0.5f));
            Box(bottom, new Vector3(Field.size.x + 2f, 2f, 1f), true);
            Add<BottomWall>(bottom);
            var floor = Node("Floor", arkanoid, new Vector3(0f, -2f, 0f));
            floor.layer = RaycastLayer;
            Box(floor, new Vector3(60f, 1f, 60f));
            var zoneGo = Node("PaddleZone", arkanoid, Zone.center);
            Box(zoneGo, Zone.size, true);
            var zone = Add<PaddleZone>(zoneGo);

            var canvas = Canvas("Canvas");
            var panels = Panels.Build(canvas, Modals);
            var ui = canvas.transform;
            Make<ResourceController>("ResourceController", ui);
            AppWiring.Level(ui);
            SpellObjects(arkanoid);
            Make<LightingSpell>("LightingSpell", arkanoid);
            var controllers = SpellControllers(ui);
            Make<PrefabFactory>("PrefabFactory", arkanoid, Prefabs);
            Make<ShakeController>("ShakeController", null, s => Set(s, "_target", camera.parent));
            var paddle = BuildPaddle(arkanoid);
            var level = Make<GameLevel>("Level", arkanoid, l =>
            {
                Set(l, "_paddleContainer", paddle.gameObject);
                Set(l, "_uiCameraContainer", Node("UICameraContainer", null, null, false));
                Set(l, "_paddleZone", zone);
                Set(l, "_bottomWall", bottom);
                Set(l, "_fieldIce", Node("FieldIce", arkanoid, null, false));
            });
            var root = Node("Root");
            Node("Bricks", root.transform);
            Node("Walls", root.transform);
            Make<DecorationManager>("DecorationManager", null, Decorations);
            Make<LevelConfig>("LevelConfig");
            Make<LevelPhaseManager>("LevelPhaseManager", null, m => Set(m, "_level", level));
            Make<LevelMessagesManager>("LevelMessagesManager");
            Make<ComixEffectManager>("ComixEffectManager", ui, c =>
            {
                foreach (var comix in new[] { "start", "victory", "extraStep" })
                {
                    Set(c, "_" + comix, Node("comix_" + comix, c.transform, null, false));
                }
            });
            Make<FlyingCameraController>("FlyingCameraController", null, f =>
            {
                Set(f, "_camera", camera);
                Set(f, "_cavePoint", Node("CavePoint", f.transform, camera.position + new Vector3(0f, 0f, 30f)).transform);
                Set(f, "_fieldPoint", Node("FieldPoint", f.transform, camera.position).transform);
            });
            Make<KingDecoration>("KingDecoration", arkanoid, k => Set(k, "_animator", Clips(k.gameObject, DecorationController)));
            Make<ComboManager>("ComboManager", null, c => Set(c, "_comboSettings", Combo()));
            Make<ComboBarController>("ComboBar", ui);
            Fog(arkanoid);
            KingHealthBar(ui);
            Add<UiController>(canvas.gameObject, u => Set(u, "_buySpellPanel", panels.GetPanel(ModalPanelType.BuySpellPanel)));
            BuildBalls(ui);
            Make<SlingshotController>("SlingshotController");
            Make<PauseModalController>("PauseModalController", ui, p =>
            {
                Set(p, "_pauseButton", Button("pauseButton", p.transform));
                Set(p, "_pauseModal", panels.GetPanel(ModalPanelType.Pause));
            });
            var replay = Node("ReplayController", ui);
            replay.AddComponent<ReplayManager>();
            Add<ReplayController>(replay);
            BuildInfoCards(ui);
            var avatars = controllers.Select(c => Make<SpellViewHintAvatar>("Avatar" + c.GetType().Name, panels.GetPanel(ModalPanelType.UseSpell).transform,
                a => Set(a, "_spellController", c))).ToArray();
            Set(panels.GetPanel(ModalPanelType.UseSpell), "_spellAvatars", avatars);
            Make<LeanTouch>("LeanTouch");
        }

        private static Transform MakeCamera()
        {
            var rig = Node("CameraRig");
            var camera = Node("MainCamera", rig.transform, new Vector3(0f, 40f, 0f));
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            return camera.transform;
        }

        private static void Wall(string name, Transform field, Vector3 center, Vector3 size)
        {
            var go = Node(name, field, center);
            go.tag = "Wall";
            Box(go, size);
        }

        // The end panel's win and lose forms: what only one form shows sits in its part.
        private static void EndLevel(EndPanel panel)
        {
            var win = Node("winPanel", panel.transform, null, false);
            var lose = Node("losePanel", panel.transform, null, false);
            Set(panel, "_winPanel", win);
            Set(panel, "_losePanel", lose);
            Set(panel, "_exitButton", Button("exitButton", panel.transform));
            Set(panel, "_shareLooseVideoButton", Button("shareLooseVideoButton", lose.transform));
            Set(panel, "_kingContainer", Node("kingContainer", lose.transform).transform);
            Set(panel, "_comboLevelAnimator", Clips(Node("comboLevelAnimator", panel.transform), "ComboLevel"));
            Set(panel, "_rewardTemplateController", Make<RewardTemplateController>("rewards", win.transform, c => Set(c, "_rewardTemplates",
                Enumerable.Range(1, 4).Select(count => Make<RewardTemplate>("rewards" + count, c.transform, t => Table(t, "_resourceItems", Enumerable.Range(0, count), (type, i) =>
                {
                    var item = Node("resource" + i, t.transform).AddComponent(type);
                    Set(item, "_speed", 100f);
                    Fill(item);
                    return item;
                }))).ToArray())));
            Fill(panel, win.transform);
        }

        #region Prefabs

        private static void Prefabs(PrefabFactory factory)
        {
            Set(factory, "_bricks", Bricks.Select(b => new PrefabFactory.BrickPrefab { Tag = b.Key, Prefab = MakeBrick(b.Key, b.Value.Type, b.Value.Name) }).ToArray());
            Set(factory, "_levelObjects", LevelObjects.Select(o => new PrefabFactory.LevelObjectPrefab { Tag = o.Key, Prefab = MakeLevelObject(o.Key, o.Value) }).ToArray());
            Set(factory, "_bonuses", Bonuses.Select(b => new PrefabFactory.BonusPrefab { BonusMode = b.Key, Prefab = MakeBonus(b.Value) }).ToArray());
            Set(factory, "_ballPrefabs", new[] { BallCategory.Simple, BallCategory.Fire }.Select(c => new PrefabFactory.BallPrefab { BallCategory = c, Prefab = MakeBall(c) }).ToArray());
            Set(factory, "_clashSimpleBall", Template<ClashBall>("ClashSimpleBall", c => Set(c, "_ballCategory", BallCategory.Simple)));
            Set(factory, "_clashFireBall", Template<ClashBall>("ClashFireBall", c => Set(c, "_ballCategory", BallCategory.Fire)));
            Set(factory, "_simpleBallPrefab", Template<BallAnimation>("EndLevelBall", b => Set(b, "_category", BallCategory.Simple)));
            Set(factory, "_bricKing", Engine.Prefab(() => new GameObject("EndLevelKing")));
            Set(factory, "_resourceFloatingTextPrefab", Template<FloatingText>("FloatingText", t =>
            {
                Set(t, "_duration", 1f);
                Set(t, "_fadeTime", 0.5f);
                Set(t, "_speed", 2f);
            }));
            Set(factory, "_bulletPaddle", Template<BulletPaddle>("BulletPaddle", b =>
            {
                b.gameObject.tag = "BulletPaddle";
                Fixed(b.gameObject);
                Box(b.gameObject, new Vector3(0.3f, 1f, 0.6f));
            }));
            var resources = Node("Resources", factory.transform).transform;
            Set(factory, "_preInstantiatedResourcePrefabs", Enumerable.Range(0, 3).Select(i => MakeResource(resources)).ToArray());
        }

        private static GameObject MakeBrick(string tag, Type type, BrickName name) => Engine.Prefab(() =>
        {
            var go = new GameObject(tag) { tag = tag };
            var config = go.AddComponent<BrickConfig>();
            Skin(go.transform);
            var colliderGo = Node("Collider", go.transform);
            colliderGo.tag = "Brick";
            var collider = Box(colliderGo, BrickSize);
            var animator = (BrickAnimator)go.AddComponent(Animators.TryGetValue(tag, out var animatorType) ? animatorType : typeof(BrickAnimator));
            Set(animator, "_animator", Clips(go, tag == "KingBrick" ? KingController : BrickController));
            var brick = (Brick)go.AddComponent(type);
            var marker = Node("Marker", go.transform, null, false);
            Node("Model", marker.transform).AddComponent<MeshRenderer>();
            var view = (BrickViewBase)Node("View", go.transform).AddComponent(Views.TryGetValue(tag, out var viewType) ? viewType : typeof(BrickViewBase));
            Set(view, "_brick", brick);
            Set(view, "_protectiveWallMarker", marker);
            Fill(view);
            if (tag == "KingBrick")
            {
                Set(view, "_healthBar", null);
            }
            if (Armored.Contains(tag))
            {
                var armor = Node("Armor", go.transform);
                Set(brick, "_brickArmor", Add<BrickArmor>(armor, a => Set(a, "_effectsAnimator", armor.AddComponent<Animator>())));
            }
            var destroy = Node("Destroy", go.transform, null, false);
            var destroyBrick = destroy.AddComponent(tag == "ShieldBrick" ? typeof(ShieldBrickDestroy) : typeof(DestroyBrick));
            Set(destroyBrick, "_coloredSkin", Skin(destroy.transform));
            Set(destroyBrick, "_brickColorSettings", ColorSettings());
            Fill(destroyBrick);
            Set(brick, "_brickName", name);
            Set(brick, "_brickConfig", config);
            Set(brick, "_collider", collider);
            Set(brick, "_view", view);
            Set(brick, "_brickAnimator", animator);
            Set(brick, "_destroyBrick", destroyBrick);
            Set(colliderGo.AddComponent(tag == "ShieldBrick" ? typeof(ShieldBrickCollisionController) : typeof(BrickCollisionController)), "_brick", brick);
            if (Extra.TryGetValue(tag, out var extra))
            {
                extra(go);
            }
            Fill(brick);
            Fill(animator);
            return go;
        });

        private static GameObject MakeLevelObject(string tag, Type type) => Engine.Prefab(() =>
        {
            var go = new GameObject(tag) { tag = tag };
            Box(go, BrickSize);
            var config = go.AddComponent<LevelObjectConfig>();
            Set(go.AddComponent(type), "_levelObjectConfig", config);
            if (Extra.TryGetValue(tag, out var extra))
            {
                extra(go);
            }
            foreach (var component in go.GetComponents<MonoBehaviour>())
            {
                Fill(component);
            }
            return go;
        });

        private static ColoredSkin Skin(Transform parent)
        {
            var go = Node("Skin", parent);
            go.AddComponent<MeshRenderer>();
            return Add<ColoredSkin>(go, s => Set(s, "_brickColorSettings", ColorSettings()));
        }

        private static BrickColorSettings _colorSettings;

        private static BrickColorSettings ColorSettings()
        {
            if (_colorSettings == null)
            {
                _colorSettings = Engine.Prefab(() => ScriptableObject.CreateInstance<BrickColorSettings>());
                _colorSettings.BrickColors = new BrickColor[0];
            }
            return _colorSettings;
        }

        private static BaseBonus MakeBonus(Type type) => Engine.Prefab(() =>
        {
            var go = new GameObject(type.Name);
            var body = Node("body", go.transform);
            body.AddComponent<MeshRenderer>();
            Box(body, new Vector3(1f, 8f, 1f), true);
            body.AddComponent<Rigidbody>().isKinematic = true;
            Node("shadow", go.transform);
            var bonus = Add<Bonus>(body, b =>
            {
                b.speed = 4f;
                Set(b, "_blick", Node("blick", go.transform));
            });
            var baseBonus = (BaseBonus)go.AddComponent(type);
            if (baseBonus is FallingPaddleDebuff falling)
            {
                falling.Speed = 1.5f;
            }
            Set(baseBonus, "_body", body);
            Set(baseBonus, "_bonus", bonus);
            return baseBonus;
        });

        private static Ball MakeBall(BallCategory category) => Template<Ball>(category + "Ball", b =>
        {
            b.gameObject.tag = "Ball";
            var rigidbody = b.GetComponent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.constraints = RigidbodyConstraints.FreezePositionY;
            Set(b, "_category", category);
            Set(b, "_damage", category == BallCategory.Fire ? 2 : 1);
        });

        private static Resource MakeResource(Transform parent)
        {
            var go = Node("Resource", parent, null, false);
            go.AddComponent<Rigidbody>().isKinematic = true;
            var collider = Box(go, new Vector3(1f, 8f, 1f), true);
            return Add<Resource>(go, r =>
            {
                Set(r, "_speed", 4f);
                Set(r, "_collider", collider);
                Set(r, "_transform", go.transform);
                Set(r, "_resourceSpriteRenderer", Node("sprite", go.transform).AddComponent<SpriteRenderer>());
            });
        }

        private static void Decorations(DecorationManager manager) => Table(manager, "_prefabs", Enum.GetValues(typeof(DecorationType)).Cast<DecorationType>(), (entryType, type) =>
            Data(entryType, ("DecorationType", type), ("GameObject", Engine.Prefab(() =>
            {
                var go = new GameObject("Decoration" + type);
                var fence = Node("Fence", go.transform, new Vector3(0f, 0f, Zone.max.z - 5.5f));
                var box = Box(fence, new Vector3(Field.size.x, 2f, 0.5f));
                box.enabled = false;
                var fenceCollider = Add<DecorationFenceCollider>(fence, f => Set(f, "_boxCollider", box));
                Add<Decoration>(go, d => Set(d, "_fenceCollider", fenceCollider));
                return go;
            }))));

        #endregion

        #region Scene parts

        private static LevelPaddle BuildPaddle(Transform parent)
        {
            var go = Node("Paddle", parent, null, false);
            PaddlePillar Pillar(string name) => Make<PaddlePillar>(name, go.transform, p =>
            {
                Set(p, "_sticky", Node("sticky", p.transform, null, false));
                var shooting = Node("shooting", p.transform, null, false);
                Add<GunPaddle>(shooting, g => Set(g, "_shootInterval", 0.5f));
                Set(p, "_shooting", shooting);
            });
            var left = Pillar("Left");
            var right = Pillar("Right");
            var rope = Make<PaddleRope>("Rope", go.transform, r =>
            {
                foreach (var state in new[] { "sticky", "shooting", "hitted" })
                {
                    Set(r, "_" + state, Node(state, r.transform, null, false));
                }
            });
            rope.transform.localScale = new Vector3(1f, 1f, 0.5f);
            var colliderGo = Node("PaddleCollider", go.transform);
            colliderGo.tag = "Paddle";
            colliderGo.AddComponent<BoxCollider>();
            var collider = Add<PaddleCollider>(colliderGo);
            return Add<LevelPaddle>(go, p =>
            {
                Set(p, "_left", left);
                Set(p, "_right", right);
                Set(p, "_rope", rope);
                Set(p, "_paddleCollider", collider);
            });
        }

        private static void SpellObjects(Transform parent)
        {
            Make<WallSpell>("WallSpell", parent, w => Set(w, "_lifes", 3));
            Make<SlowTimeBuff>("SlowTimeBuff", parent, s =>
            {
                Set(s, "_ballSpeedDivider", 2f);
                Set(s, "_bonusSpeedDivider", 2f);
                Set(s, "_resourceSpeedDivider", 2f);
                Set(s, "_plazmaField", Node("plazmaField", s.transform, null, false).AddComponent<ParticleSystem>());
            });
            Make<BombingBuff>("BombingBuff", parent, b => Set(b, "_bombingPrefab", BombingPrefab()));
            Make<EarthshakeSpell>("EarthshakeSpell", parent, e =>
            {
                Set(e, "_brickDamage", 1);
                Set(e, "_duration", 2f);
            });
        }

        private static AbstractSpellController[] SpellControllers(Transform ui) => new[]
        {
            (SpellCategory.Wall, typeof(WallSpellController)),
            (SpellCategory.SlowTime, typeof(SlowTimeSpellController)),
            (SpellCategory.Bombing, typeof(BombingSpellController)),
            (SpellCategory.Earthshake, typeof(EarthshakeSpellController))
        }.Select(spell =>
        {
            var go = Node(spell.Item1 + "Spell", ui);
            Add<SpellView>(go);
            var controller = (AbstractSpellController)go.AddComponent(spell.Item2);
            Set(controller, "_button", Button("button", go.transform));
            Fill(controller);
            return controller;
        }).ToArray();

        private static void BuildBalls(Transform ui)
        {
            var views = new[] { BallCategory.Simple, BallCategory.Fire }.Select(category => Make<BallView>(category + "BallView", ui, v =>
            {
                v.BallCategory = category;
                Set(v, "_button", Button("button", v.transform));
            })).ToArray();
            Make<BallController>("BallController", null, c =>
            {
                Set(c, "_startPoint", BallStart);
                Set(c, "_ballViews", views);
            });
            Make<BallsCountPanel>("BallsCountPanel", ui, p => Set(p, "_panel", Node("panel", p.transform, null, false)));
        }

        private static void BuildInfoCards(Transform ui)
        {
            T Card<T>(Action<T> set) where T : BaseInfoController
            {
                var go = Node(typeof(T).Name, ui, null, false);
                var card = Add<T>(go, set);
                Button("closeButton", go.transform).onClick.AddListener(card.Close);
                return card;
            }

            T Info<T>(string name, string field = null, object value = null) where T : BaseInfo, new()
            {
                var info = new T();
                Set(info, "_nameLocalizationKey", "InfoCards/name_" + name);
                Set(info, "_descriptionLocalizationKey", "InfoCards/feature_" + name);
                Set(info, "_image", new Sprite());
                if (field != null)
                {
                    Set(info, field, value);
                }
                return info;
            }

            Make<InfoCardController>("InfoCardController", ui, c =>
            {
                Set(c, "_brickInfoController", Card<BrickInfoController>(b => Set(b, "_bricksInfo", new[]
                {
                    Info<BrickInfo>("brick_shield", "_brickName", BrickName.Shield),
                    Info<BrickInfo>("brick_breader", "_brickName", BrickName.Breeder),
                    Info<BrickInfo>("brick_breader_child", "_brickName", BrickName.BreederChild)
                })));
                Set(c, "_levelObjectInfoController", Card<LevelObjectInfoController>(l => Set(l, "_levelObjectsInfo", new[]
                {
                    Info<LevelObjectInfo>("levelObject_bomb", "_levelObjectTag", "BombBrick"),
                    Info<LevelObjectInfo>("levelObject_cannon", "_levelObjectTag", "CannonBrick"),
                    Info<LevelObjectInfo>("levelObject_wagon", "_levelObjectTag", "WagonBrick"),
                    Info<LevelObjectInfo>("levelObject_wall", "_levelObjectTag", "ProtectiveWall")
                })));
                Set(c, "_ballInfoController", Card<BallInfoController>(b => Set(b, "_ballsInfo", new[] { Info<BallInfo>("ball_Fireball", "_ballCategory", BallCategory.Fire) })));
                Set(c, "_spellInfoController", Card<SpellInfoController>(s => Set(s, "_spellsInfo", new[]
                {
                    Info<SpellInfo>("spell_fence", "_spellCategory", SpellCategory.Wall),
                    Info<SpellInfo>("spell_jelly", "_spellCategory", SpellCategory.SlowTime),
                    Info<SpellInfo>("spell_erthsh", "_spellCategory", SpellCategory.Earthshake)
                })));
                Set(c, "_bonusInfoController", Card<BonusInfoController>(b => Set(b, "_bonuseInfo", Info<BonusInfo>("bonus"))));
                Set(c, "_resourceInfoController", Card<ResourceInfoController>(r => Set(r, "_resourceInfo", Info<ResourceInfo>("resources"))));
            });
        }

        #endregion

        // What a player sees of the level: phase, balls, the bricks with their places, the ball, the paddle and where to draw it.
        public static string Describe()
        {
            var level = UnityEngine.Object.FindObjectOfType<GameLevel>();
            if (level == null || level.HouseModel == null)
            {
                return "";
            }
            var text = new StringBuilder();
            text.AppendLine($"level {level.HouseModel.Settings.Id}: phase {level.LevelPhase}{(level.Paused ? " (paused)" : "")}, balls left {level.BallsLeft}/{level.MaxBallsAtLevel}, points {level.TotalPoints}");
            text.AppendLine($"  ball start {P(BallStart)} (launch: drag from it away from the aim); paddle zone x {F(Zone.min.x)}..{F(Zone.max.x)}, z {F(Zone.min.z)}..{F(Zone.max.z)}; field x {F(Field.min.x)}..{F(Field.max.x)}, z {F(Field.min.z)}..{F(Field.max.z)}");
            foreach (var ball in level.Balls)
            {
                text.AppendLine($"  ball {ball.Category} at {P(ball.Position)}" + (ball.Used && !ball.Sleeping ? ", moving " + P(ball.Velocity) : ", waiting"));
            }
            if (level.Paddle.Used)
            {
                text.AppendLine($"  paddle at {P(level.Paddle.Origin)}, length {F(level.Paddle.Length)}");
            }
            var bricks = level.GetBricks();
            text.AppendLine($"  bricks left {bricks.Length}" + (bricks.Length == 0 ? "" : ": " + string.Join(", ", bricks.Select(b => $"{b.gameObject.tag} at {P(b.transform.position)} health {b.Health}{BrickState(b)}"))));
            text.Append(DescribeExtras(level));
            return text.ToString();
        }

        private static string F(float v) => Math.Round(v, 1).ToString(CultureInfo.InvariantCulture);

        private static string P(Vector3 v) => F(v.x) + " " + F(v.z);
    }
}
