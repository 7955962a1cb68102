using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Welvalin.Arkanoid;
using Welvalin.Bricks;
using Welvalin.Bricks.Animations;
using Welvalin.Bricks.BrickSkills;
using Welvalin.Bricks.BrickView;
using Welvalin.Bricks.King;
using Welvalin.Bricks.LevelObjects;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.UI.Arkanoid.Combo;
using Welvalin.UI.Arkanoid.Combo.Actions;
using Welvalin.UI.Arkanoid.Combo.Enums;
using static Welvalin.Host.Wiring;
using GameLevel = Welvalin.Arkanoid.Level;

namespace Welvalin.Host.Scenes
{
    // The level's extras: special bricks, level objects, wall sections, the king boss and its clip events, fog, combo, the bombing prefab,
    // and what `show` tells of them.
    public static partial class LevelSceneBuilder
    {
        public const string WallSectionTag = "WallSection";
        public const string BreederUnitTag = "BreederBrickUnit2";
        public const string BrickController = "Brick";
        public const string KingController = "KingBrick";
        private const string DecorationController = "KingDecoration";
        private const string SuperHitController = "SuperHit";

        // The fog's sections: a grid of cells above the paddle zone (centres), each FogCell wide.
        public static readonly float[] FogColumns = { -6f, -2f, 2f, 6f };
        public static readonly float[] FogRows = { -2f, 2f, 6f, 10f };
        public const float FogCell = 4f;

        private static readonly Dictionary<string, Type> Animators = new Dictionary<string, Type>
        {
            ["SimpletonBrickUnit4"] = typeof(MovableBrickAnimator),
            ["ShieldBrick"] = typeof(ShieldBrickAnimator),
            ["KingBrick"] = typeof(KingBrickAnimator)
        };

        private static readonly Dictionary<string, Type> Views = new Dictionary<string, Type>
        {
            ["SimpletonBrickUnit2"] = typeof(SimpleBrick2View),
            ["BreederBrick"] = typeof(BreederBrickView),
            [BreederUnitTag] = typeof(BreederUnitBrickView),
            ["KingBrick"] = typeof(KingBrickView)
        };

        // The bricks that take the armor a SimpleBrick5 spreads around it.
        private static readonly HashSet<string> Armored = new HashSet<string>
        {
            "SimpletonBrickUnit1", "SimpletonBrickUnit2", "SimpletonBrickUnit4", "ShieldBrick", "BreederBrick"
        };

        // The king's clips: trigger -> the animation events (KingBrickAnimator's) and when they come.
        private static readonly (string Trigger, string Method, float Delay)[] KingClipEvents =
        {
            ("Action3", "OnDamageEnd", 0.3f),
            ("Action1", "OnLaughtEnd", 0.5f),
            ("Angry", "OnRage", 0.1f),
            ("Angry", "AngerAnimationEnd", 1f),
            ("AntibonusesSkill", "OnAntibonus", 0.1f),
            ("AntibonusesSkill", "OnDefaultSkill", 0.3f),
            ("AntibonusesSkill", "OnDefaultSkillEnd", 0.6f),
            ("SuperHitSkill", "OnSuperhit", 0.1f),
            ("SuperHitSkill", "StartShakeCamera", 0.2f),
            ("SuperHitSkill", "OnSupperSkill", 0.4f),
            ("SuperHitSkill", "EndShakeCamera", 0.6f),
            ("SuperHitSkill", "OnSupperSkillEnd", 0.8f),
            ("RecoverySkill", "OnResurection", 0.1f),
            ("RecoverySkill", "OnRecoverySkill", 0.4f),
            ("RecoverySkill", "OnRecoverySkillEnd", 0.8f),
            ("FogSkill", "OnFog", 0.1f),
            ("FogSkill", "OnFogSkill", 0.4f),
            ("FogSkill", "OnFogSkillEnd", 1f),
            ("Die", "OnDeath", 0.1f),
            ("Die", "DeathAnimationEnd", 1f)
        };

        private static void RegisterExtras()
        {
            Engine.RegisterClipEvent(BrickController, "Appearance", "SetReady", 0.5f);
            foreach (var (trigger, method, delay) in KingClipEvents)
            {
                Engine.RegisterClipEvent(KingController, trigger, method, delay);
            }
            Engine.RegisterClip(KingController, "MoveLeft", "move", 1f);
            Engine.RegisterClip(KingController, "MoveRight", "move", 1f);
            Engine.RegisterClipEvent(SuperHitController, "Activate", "OnAnimationEnd", 1f);
            Engine.RegisterClip(DecorationController, "StartLaugh", "laugh", 1f);
            Engine.RegisterClip(DecorationController, "BallDied", "laugh", 1f);
            Engine.RegisterClip(DecorationController, "UserWin", "user_win", 1f);
        }

        #region Brick and level object parts

        // A moving brick flips at bricks and walls: its trigger, on a kinematic body, meets them.
        private static void Movable(GameObject go)
        {
            Add<MovableBrick>(go, m => Set(m, "_brick", go.GetComponent<SimpletonBrick>()));
            go.AddComponent<Rigidbody>().isKinematic = true;
            Box(go, BrickSize * 0.9f, true);
        }

        private static void ArmorAura(GameObject go)
        {
            var view = Node("ArmorSkillView", go.transform);
            Add<ArmorSkillView>(view, v =>
            {
                Set(v, "_brick", go.GetComponent<Brick>());
                Set(v, "_particlesContainer", Node("radius", view.transform, null, false).transform);
            });
        }

        // The shield: a square body and a plate on its south side that turns with the shield's rotation.
        private static void Shield(GameObject go)
        {
            var brick = go.GetComponent<ShieldBrick>();
            go.transform.Find("Collider").GetComponent<BoxCollider>().size = new Vector3(BrickSize.x, BrickSize.y, BrickSize.x);
            var shield = Node("Shield", go.transform);
            shield.tag = "ShieldBrickShield";
            var plate = Box(shield, new Vector3(BrickSize.x + 0.2f, BrickSize.y, 0.3f));
            plate.center = new Vector3(0f, 0f, -(BrickSize.x / 2f + 0.2f));
            Add<Welvalin.Bricks.Behaviours.ShieldBrickCollisionController>(shield, c =>
            {
                Set(c, "_isShield", true);
                Set(c, "_brick", brick);
            });
            Set(brick, "_bodyTransform", Node("Body", go.transform).transform);
            Set(brick, "_shieldTransform", shield.transform);
            Set(brick, "_shieldCollider", plate);
        }

        // A breeder's child: its box (for its casts) is not a collider of its own.
        private static void BreederUnit(GameObject go)
        {
            Box(go, BrickSize).enabled = false;
            go.GetComponent<Welvalin.Shared.Scripts.Save.Configs.BrickConfig>().Health = 1;
        }

        private static void King(GameObject go)
        {
            var king = go.GetComponent<KingBrick>();
            var collider = go.transform.Find("Collider").GetComponent<BoxCollider>();
            collider.size = new Vector3(4f, 1f, 2f);
            Set(king, "_moveBehaviour", Add<KingMoveBehaviour>(go));
            Set(king, "_kingJumpBehaviour", Add<KingJumpBehaviour>(go, j =>
            {
                Set(j, "_collider", collider);
                Set(j, "_curve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
                Set(j, "_jumpSpeed", 8f);
                Set(j, "_jumpDownOffset", 0.8f);
            }));
            go.AddComponent<KingBrickConfig>();
            Set(king, "_antibonusesSkill", Add<SpownBonusesSkillBase>(go, s =>
            {
                Set(s, "_bonusTypes", new[] { BonusMode.SmallBall, BonusMode.QuickBall, BonusMode.FallingPaddle });
                Set(s, "_bonusesCount", 2);
                Set(s, "_maxDelay", 1.5f);
            }));
            Set(king, "_superHitSkill", Add<SuperHitSkill>(go, s => Set(s, "_superHitPrefab", SuperHitPrefab())));
            Set(king, "_bricksRecoverySkill", Add<BricksRecoverySkill>(go, s =>
            {
                Set(s, "_minBricks", 50f);
                Set(s, "_maxBricks", 100f);
                Set(s, "_delay", 0.3f);
            }));
            Set(king, "_fogSkill", Add<FogSkill>(go, s => Set(s, "_defaultTime", 5f)));
        }

        // A body that meets what runs into it but does not move.
        private static void Fixed(GameObject go, float mass = 1e6f)
        {
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.mass = mass;
            body.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
        }

        // The super hit's wave: from the king down the field to the paddle zone (no animation moves it here, so it spans the way at once).
        private static SuperHit SuperHitPrefab() => Engine.Prefab(() =>
        {
            var go = new GameObject("SuperHit");
            Clips(go, SuperHitController);
            go.AddComponent<Rigidbody>().isKinematic = true;
            Box(Node("Wave", go.transform), new Vector3(8f, 2f, Field.size.z), true).center = new Vector3(0f, 0f, -Field.size.z / 2f);
            return Add<SuperHit>(go);
        });

        private static void Cannon(GameObject go)
        {
            var cannon = go.GetComponent<CannonObject>();
            Set(cannon, "_holderTransform", Node("Holder", go.transform).transform);
            Set(cannon, "_cannonCore", Template<CannonCore>("CannonCore", c =>
            {
                var sphere = c.gameObject.AddComponent<SphereCollider>();
                sphere.radius = 0.6f;
                Fixed(c.gameObject, 1f);
                Set(c, "_collider", sphere);
            }));
        }

        // The wagon's front: a plate ahead of it (it moves backwards) that feels what it would run into.
        private static void Wagon(GameObject go)
        {
            var wagon = go.GetComponent<WagonObject>();
            var front = Node("Front", go.transform);
            Box(front, new Vector3(BrickSize.x - 0.2f, BrickSize.y, 0.3f)).center = new Vector3(0f, 0f, -(BrickSize.z / 2f + 0.2f));
            Fixed(front);
            Set(wagon, "_boxCollider", go.GetComponent<BoxCollider>());
            Set(wagon, "_wagonFront", Add<WagonFront>(front, f => Set(f, "_wagonObject", wagon)));
        }

        // A wall section: its box, and a visible part that is the protective wall the ball, bullets and moving bricks meet.
        private static GameObject MakeWallSection(string tag)
        {
            var go = new GameObject(tag) { tag = tag };
            Box(go, BrickSize);
            Add<WallSection>(go);
            var part = Node("1", go.transform);
            part.tag = "ProtectiveWall";
            part.AddComponent<MeshRenderer>();
            Box(part, BrickSize);
            Add<WallView>(part);
            return go;
        }

        // BombingBuff's prefab: a bomb high above the target brick that falls onto it.
        private static GameObject BombingPrefab() => Engine.Prefab(() =>
        {
            var go = new GameObject("Bombing");
            var bomb = Node("Bomb", go.transform, new Vector3(0f, 15f, 0f));
            bomb.AddComponent<SphereCollider>().radius = 0.5f;
            Fixed(bomb);
            var explosion = Node("explosion", bomb.transform).AddComponent<ParticleSystem>();
            Set(explosion, "_duration", 1f);
            Add<Bomb>(bomb, b =>
            {
                Set(b, "_gravityFrom", 0.3f);
                Set(b, "_gravityTo", 0.5f);
                Set(b, "_damageMultiplier", 1f);
                Set(b, "_explosionParticleSystem", explosion);
            });
            return go;
        });

        #endregion

        #region Scene parts

        // The king's health bar: shown (UiController opens it in the game phases) once a king's view allows it.
        private static void KingHealthBar(Transform ui)
        {
            var bar = Node("KingHealthBar", ui);
            var container = Node("container", bar.transform, null, false);
            Add<KingBrickHealthBar>(bar, b =>
            {
                Set(b, "_container", container.transform);
                Set(b, "_scoreImage", Node("score", container.transform).AddComponent<Image>());
            });
        }

        private static void Fog(Transform parent)
        {
            var controller = Node("FogController", parent);
            var sections = FogColumns.SelectMany(x => FogRows.Select(z =>
            {
                var go = Node($"Fog {x} {z}", controller.transform, new Vector3(x, 0f, z));
                Box(go, new Vector3(FogCell, 2f, FogCell), true);
                ParticleSystemRenderer Particles(string name)
                {
                    var renderer = Node(name, go.transform).AddComponent<ParticleSystemRenderer>();
                    renderer.material.color = new Color(1f, 1f, 1f, 0f);
                    return renderer;
                }

                return Add<FogSection>(go, s =>
                {
                    Set(s, "_defaulParticles", Particles("default"));
                    Set(s, "_kingParticles", Particles("king"));
                });
            })).ToArray();
            Add<FogController>(controller, f => Set(f, "_fogSections", sections));
        }

        // Combo levels: a few hits in a row raise the level; the second level shows the combo text, the third also strikes lightning.
        private static ComboSettings Combo() => Engine.Prefab(() =>
        {
            var settings = ScriptableObject.CreateInstance<ComboSettings>();
            ComboLevel Level(TextActionType text, int lightning) => new ComboLevel
            {
                PointsToNextLevel = 4f,
                AddScore = 1f,
                DecreaseScorePerSecond = 1f,
                DecreaseDelay = 2f,
                TextAction = new TextAction { TextActionType = text },
                LightingSpellAction = new LightingSpellAction { BricksCount = lightning, PureDamage = lightning > 0 ? 1 : 0 }
            };
            settings.ComboLevels = new[] { Level(TextActionType.None, 0), Level(TextActionType.Combo, 0), Level(TextActionType.Combo, 2) };
            settings.ComboTexts = new[]
            {
                new ComboText
                {
                    Type = TextActionType.Combo,
                    Prefab = Engine.Prefab(() => Add<ComboTextController>(new GameObject("ComboText", typeof(RectTransform))).gameObject)
                }
            };
            return settings;
        });

        #endregion

        // What `show` adds in a level: the bricks' states, level objects, walls, king, bonuses, spells, combo, fog.
        private static string BrickState(Brick brick)
        {
            var text = "";
            if (brick.BrickArmor != null && brick.BrickArmor.IsUnderArmor())
            {
                text += " armored";
            }
            if (brick is ShieldBrick shield)
            {
                text += " shield " + shield.Orientation;
            }
            if (brick.BrickConfig.ProtectiveWallCategory != ProtectiveWallCategory.None)
            {
                text += " wall " + brick.BrickConfig.ProtectiveWallCategory;
            }
            return text;
        }

        private static string DescribeExtras(GameLevel level)
        {
            var text = new StringBuilder();
            var king = level.GetBricks().OfType<KingBrick>().FirstOrDefault();
            if (king != null)
            {
                var phase = Array.IndexOf(king.Config.KingStates, king.Config.KingStates.LastOrDefault(s => s.IsAccepted));
                var bar = UnityEngine.Object.FindObjectOfType<KingBrickHealthBar>();
                text.AppendLine($"  king at {P(king.transform.position)}: health {king.Health}/{king.BrickConfig.Health}, phase {phase + 1}/{king.Config.KingStates.Length}, "
                    + $"state {Get<State>(king, "_currentState")}, health bar {(bar != null && bar.transform.Find("container").gameObject.activeSelf ? "shown" : "hidden")}");
            }
            var decoration = level.KingDecoration;
            if (decoration != null && decoration.transform.Find("container")?.gameObject.activeSelf == true)
            {
                var clip = Get<Animator>(decoration, "_animator").GetCurrentAnimatorClipInfo(0);
                text.AppendLine("  king decoration" + (clip.Length > 0 ? ": " + clip[0].clip.name : ""));
            }
            var objects = level.GetLevelObjects();
            if (objects.Length > 0)
            {
                text.AppendLine("  level objects: " + string.Join(", ", objects.Select(o => $"{o.gameObject.tag} at {P(o.transform.position)}")));
            }
            var walls = UnityEngine.Object.FindObjectsOfType<ProtectiveWall>();
            if (walls.Length > 0)
            {
                text.AppendLine("  walls: " + string.Join(", ", walls.Select(w => w.GetComponent<Welvalin.Shared.Scripts.Save.Configs.WallConfig>().ProtectiveWallCategory + " at "
                    + string.Join(" / ", w.GetComponentsInChildren<WallSection>().Select(s => P(s.transform.position))))));
            }
            var falling = level.PrefabFactory.InstantiatedBonuses;
            if (falling.Count > 0)
            {
                text.AppendLine("  bonuses falling: " + string.Join(", ", falling.Select(b => $"{b.Mode} at {P(b.transform.position)}")));
            }
            var active = level.Balls.SelectMany(b => b.ActiveBonuses.Where(p => p.Value).Select(p => p.Key))
                .Concat(level.Paddle.ActiveBonuses.Where(p => p.Value).Select(p => p.Key)).Distinct().ToArray();
            if (active.Length > 0)
            {
                text.AppendLine("  bonuses active: " + string.Join(", ", active));
            }
            if (level.SpellControllers != null && level.SpellControllers.Length > 0)
            {
                text.AppendLine("  spells: " + string.Join(", ", level.SpellControllers.Select(c => $"{c.Spell.SpellCategory} {Game.Player.GetSpellCount(c.Spell.SpellCategory)}"
                    + (c.Spell.IsSpellEnabled ? " (on)" : "") + (c.gameObject.activeInHierarchy ? $" [{c.name}/button]" : ""))));
            }
            var combo = level.ComboManager;
            if (combo != null && (combo.MaxLevel > 0 || combo.CurrentProgress > 0f))
            {
                text.AppendLine($"  combo: level {combo.CurrentLevel + 1} (best {combo.MaxLevel + 1}), progress {F(combo.CurrentProgress)}");
            }
            var fog = UnityEngine.Object.FindObjectsOfType<FogSection>();
            if (fog.Length > 0)
            {
                text.AppendLine("  fog: " + string.Join(", ", fog.Select(s => P(s.transform.position))));
            }
            return text.ToString();
        }
    }
}
