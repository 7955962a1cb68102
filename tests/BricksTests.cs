using System;
using System.Linq;
using FMOD.Studio;
using UnityEngine;
using Welvalin.Arkanoid;
using Welvalin.Bricks;
using Welvalin.Bricks.BrickSkills;
using Welvalin.Bricks.King;
using Welvalin.Bricks.LevelObjects;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Enums;
using Welvalin.Host;
using Welvalin.Host.Scenes;
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Paddle;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Combo;
using Xunit;
using Object = UnityEngine.Object;

namespace Welvalin.Tests
{
    using Level = Welvalin.Arkanoid.Level;

    // Level extras (issue 6) in the host's "Empty" scene. Data/Levels: house 4 special bricks, a bomb and a Blue wall;
    // house 7 breeder, cannon, bomb, wagon; house 8 one bonus a brick; houses 5, 10, 15 the king.
    public class BricksTests
    {
        private static Level Load(int house, int won = 0)
        {
            Play.Offline();
            for (var id = 1; id <= won; id++)
            {
                Game.MapManager.GetHouseById(id).CompleteLevel(100);
            }
            return LevelPlay.Load(house);
        }

        private static Brick At(Level level, float x, float z) => level.GetBricks().Single(b => b.transform.position == new Vector3(x, 0f, z));

        private static bool Has(Level level, float x, float z) => level.GetBricks().Any(b => b.transform.position == new Vector3(x, 0f, z));

        private static void Kill(Brick brick) => brick.CauseDamage(brick.Health, true);

        private static void Wait(float seconds) => LevelPlay.Until(() => false, seconds);

        private static FogSection[] Fog => Object.FindObjectsOfType<FogSection>();

        private static KingBrick King(Level level) => level.GetBricks().OfType<KingBrick>().Single();

        // The ball on its way and a paddle across the zone.
        private static void Launch(float dx = 0f)
        {
            LevelPlay.Launch(dx);
            LevelPlay.DrawPaddle(-6f, 6f);
        }

        // The game phase with the ball held where it is (as the sticky paddle holds it), so that only the test breaks bricks.
        private static void Hold(Level level, bool paddle = false)
        {
            LevelPlay.Launch(6f);
            level.Balls[0].Sleeping = true;
            if (paddle)
            {
                LevelPlay.DrawPaddle(-6f, 6f);
            }
        }

        // Hits in a chain, each on the healthiest brick.
        private static void Hit(Level level, int hits)
        {
            for (var i = 0; i < hits; i++)
            {
                level.GetBricks().OrderByDescending(b => b.Health).First().CauseDamage(1, true);
            }
        }

        private static int Phase(KingBrick king) => Array.FindLastIndex(king.Config.KingStates, s => s.IsAccepted) + 1;

        #region Jobs

        [Fact]
        public void SpecialBricksArmorHealGuardWithAShieldAndAWallStandsWhileBricksOfItsColourDo()
        {
            var level = Load(4);
            Assert.True(At(level, 2f, 6f).BrickArmor.IsUnderArmor());
            Assert.Contains("SimpletonBrickUnit1 at 2 6 health 2 armored", GameHost.Show());
            Assert.Equal(3, Object.FindObjectsOfType<WallSection>().Length);

            Kill(At(level, -4f, 2f));
            Kill(At(level, 4f, 2f));
            Wait(2.5f);

            Assert.Empty(Object.FindObjectsOfType<WallSection>());
            Assert.Equal((3, 3), (At(level, 0f, 2f).Health, At(level, 2f, 6f).Health));
            LevelPlay.Launch();
            Assert.True(LevelPlay.Until(() => level.Balls[0].Velocity.z < 0f));
            Assert.Equal(3, At(level, 0f, 2f).Health);
            Assert.Contains("ShieldBrick at 0 2 health 3 shield South", GameHost.Show());
        }

        [Fact]
        public void LevelObjectsTheCannonShootsTheBombBlowsUpAndTheWagonRollsWhenHit()
        {
            var level = Load(7);
            var objects = level.GetLevelObjects();
            Assert.Contains("level objects: CannonBrick at -4 2, BombBrick at 2 10, WagonBrick at 4 2", GameHost.Show());

            foreach (var levelObject in objects)
            {
                levelObject.CauseDamage(1);
            }
            Wait(2f);

            Assert.False(Has(level, -4f, 6f));
            Assert.False(Has(level, 4f, 8f));
            Assert.Equal(new Vector3(4f, 0f, 4f), objects.OfType<WagonObject>().Single().transform.position);
            Assert.Equal(new[] { "CannonBrick", "WagonBrick" }, level.GetLevelObjects().Select(o => o.gameObject.tag));
        }

        [Fact]
        public void TheKingShowsItsHealthTurnsAngryAtHalfUsesFogAndRecoveryAndItsDeathWinsTheLevel()
        {
            var level = Load(5);
            var king = King(level);
            Assert.Contains("king at 0 10: health 6/6, phase 1/2, state None, health bar shown", GameHost.Show());

            Hold(level);
            king.CauseDamage(3, true);
            var brick = At(level, -4f, 2f);
            Kill(brick);

            Assert.Contains("health 3/6, phase 2/2", GameHost.Show());
            Assert.True(LevelPlay.Until(() => Fog.Length == 8, 10f));
            Assert.True(LevelPlay.Until(() => brick.Health == 2, 15f));
            Assert.True(king.BricksRecoverySkill.IsPlaying);
            Kill(king);
            Assert.True(LevelPlay.Until(() => LevelPlay.Phase(LevelPhase.Win)));
            Assert.Empty(level.GetBricks());
            Assert.True(LevelPlay.Until(() => Fog.Length == 0, 2f));
        }

        [Fact]
        public void OnALevelWithoutABossTheKingDecorationLaughsAtTheStartAndAtALostBallAndRagesAtTheWin()
        {
            Play.Offline();
            LevelPlay.Enter(1);
            Assert.Contains("king decoration: laugh", GameHost.Show());
            FMODUnity.RuntimeManager.PlayedOneShots.Clear();
            LevelPlay.LoseBall();
            Assert.Contains("event:/Bricks/king/kingbrick_laugh", FMODUnity.RuntimeManager.PlayedOneShots);

            LevelPlay.Launch();
            LevelPlay.DrawPaddle();

            Assert.True(LevelPlay.Until(() => GameHost.Show().Contains("king decoration: user_win")));
            Assert.Contains("event:/Bricks/king/kingbrick_rage", FMODUnity.RuntimeManager.PlayedOneShots);
        }

        [Fact]
        public void ABrokenBrickDropsItsBonusThePaddleCatchesItItWorksAndEndsWithTheBall()
        {
            var level = Load(8);
            Launch();

            Assert.True(LevelPlay.Until(() => level.Paddle.ActiveBonuses[BonusMode.ShootingPaddle], 10f));
            Assert.Contains("bonuses active: ShootingPaddle", GameHost.Show());
            Assert.True(LevelPlay.Until(() => Object.FindObjectsOfType<BulletPaddle>().Any(), 2f));
            var guns = Object.FindObjectsOfType<GunPaddle>().Select(g => g.transform.position.x).ToArray();
            var target = level.GetBricks().First(b => guns.Any(x => Math.Abs(b.transform.position.x - x) < 1f));
            Assert.True(LevelPlay.Until(() => !level.GetBricks().Contains(target), 3f));
            foreach (var ball in level.Balls.ToArray())
            {
                ball.Die();
            }
            Assert.False(level.Paddle.ActiveBonuses[BonusMode.ShootingPaddle]);
            Assert.Empty(Object.FindObjectsOfType<GunPaddle>());
        }

        [Fact]
        public void ASpellButtonCastsTheSpellAndSpendsItAndWithNoneLeftItSellsIt()
        {
            var level = Load(2, 2);
            Assert.Contains("Bombing 3 [BombingSpell/button]", GameHost.Show());

            GameHost.RunCommand("click BombingSpell/button");
            Assert.True(LevelPlay.Until(() => level.GetBricks().Length == 2, 5f));
            Assert.Equal(2, Game.Player.GetSpellCount(SpellCategory.Bombing));
            Game.Player.DecreaseSpell(SpellCategory.Wall, 3);
            GameHost.RunCommand("click WallSpell/button");

            Assert.NotNull(LevelPlay.Open<BuySpellPanel.BuySpellPanel>());
            Assert.True(level.Paused);
            Game.Player.Coin = 100;
            GameHost.RunCommand("click pack1/buyButton");
            Assert.True(LevelPlay.Until(() => !level.Paused, 2f));
            Assert.Equal((0, 0, true), (Game.Player.Coin, Game.Player.GetSpellCount(SpellCategory.Wall), level.GetSpellController(SpellCategory.Wall).Spell.IsSpellEnabled));
        }

        [Fact]
        public void AfterFourBallsLostInARowTheLevelOffersASpellAndItsAvatarCastsIt()
        {
            Play.Offline();
            var level = LevelPlay.Enter(1);
            LevelPlay.LoseBall(4);

            Assert.True(LevelPlay.Until(() => LevelPlay.Open<UseSpellPanel>() != null, 5f));
            GameHost.RunCommand("click AvatarSlowTimeSpellController/button");
            Assert.True(LevelPlay.Until(() => level.GetSpellController(SpellCategory.SlowTime).Spell.IsSpellEnabled, 5f));
            Assert.Equal(2, Game.Player.GetSpellCount(SpellCategory.SlowTime));
        }

        [Fact]
        public void HitsInAChainRaiseTheComboShowItsTextStrikeLightningAndMultiplyThePoints()
        {
            var level = Load(10);
            Hold(level);

            Hit(level, 8);
            var health = level.GetBricks().Where(b => !(b is KingBrick)).Sum(b => b.Health);

            Assert.Equal(2, level.ComboManager.MaxLevel);
            Assert.Contains("combo: level 3 (best 3)", GameHost.Show());
            Assert.NotNull(Object.FindObjectOfType<ComboTextController>());
            Assert.True(LevelPlay.Until(() => level.GetBricks().Where(b => !(b is KingBrick)).Sum(b => b.Health) == health - 2, 5f));
            Assert.Equal(3, level.ComboManager.CalculatePoints(1));
        }

        [Fact]
        public void FogCoversTheKingsAreaAndASectionFadesWhileTheBallIsInside()
        {
            var level = Load(5);
            King(level).FogSkill.Activate();
            Wait(3f);
            Assert.Equal(new[] { 2f, 6f }, Fog.Select(s => s.transform.position.z).Distinct().OrderBy(z => z));
            var section = Fog.Single(s => s.transform.position == new Vector3(-6f, 0f, 6f));
            float Alpha() => Wiring.Get<ParticleSystemRenderer>(section, "_kingParticles").material.color.a;
            Assert.Equal(1f, Alpha());

            level.Balls[0].Position = section.transform.position;
            Wait(2f);
            Assert.Equal(0f, Alpha());
            level.Balls[0].Position = LevelSceneBuilder.BallStart;
            Wait(3f);
            Assert.Equal(1f, Alpha());

            level.Balls[0].Position = section.transform.position;
            GameHost.Run(0.5f);
            level.Balls[0].Position = LevelSceneBuilder.BallStart;
            GameHost.Run(0.5f);
            level.Balls[0].Position = section.transform.position;
            Wait(3f);
            Assert.Equal(0f, Alpha());
        }

        #endregion

        #region Rules

        [Fact]
        public void ArmorCapsAHitAtTheArmorValueOnlyWithinItsRadiusAndLapsesWithItsBrick()
        {
            var level = Load(4);
            var (armored, outside) = (At(level, 2f, 6f), At(level, 0f, 2f));
            armored.CauseDamage(2);
            outside.CauseDamage(2);
            Assert.Equal((1, 0), (armored.Health, outside.Health));

            Kill(At(level, 0f, 10f));
            Wait(1f);

            Assert.False(armored.BrickArmor.IsUnderArmor());
        }

        [Fact]
        public void AHealersDeathHealsTheBricksInItsRadiusLaterTheFartherTheyAreAndTurnsTheirColour()
        {
            var level = Load(4);
            var (near, far, outside) = (At(level, 0f, 2f), At(level, 2f, 6f), At(level, -4f, 2f));
            var colour = near.BrickConfig.BrickColor;

            Kill(At(level, 4f, 2f));
            GameHost.Run(1.7f);
            Assert.Equal((3, 2, 1), (near.Health, far.Health, outside.Health));
            GameHost.Run(0.3f);
            Assert.Equal((3, 3, 1), (near.Health, far.Health, outside.Health));
            Assert.NotEqual(colour, near.BrickConfig.BrickColor);
        }

        [Fact]
        public void AHealersDeathWithNoBrickInItsRadiusLeavesNoHealEffectOn()
        {
            var level = Load(4);
            var healer = At(level, 4f, 2f);
            var effect = Wiring.Get<Transform>(Wiring.Get<BrickHealer>(healer, "_brickHealer"), "_startHealEffectTransform").gameObject;
            Kill(At(level, 0f, 2f));
            Kill(At(level, 2f, 6f));

            Kill(healer);
            Wait(3f);

            Assert.False(effect.activeSelf);
        }

        [Theory]
        [InlineData(ShieldOrientation.South, 0f, -1.5f, 0f, 1f, 2, ShieldOrientation.South)]
        [InlineData(ShieldOrientation.South, 0f, 3.5f, 0f, -1f, 1, ShieldOrientation.West)]
        [InlineData(ShieldOrientation.West, -2.5f, 2f, 1f, 0f, 2, ShieldOrientation.West)]
        public void AShieldStopsTheBallOnItsSideAndAHitElsewhereTurnsItAQuarter(ShieldOrientation side, float x, float z, float dx, float dz, int health, ShieldOrientation after)
        {
            var level = Load(4);
            var shield = (ShieldBrick)At(level, 0f, 2f);
            shield.Orientation = side;
            LevelPlay.Launch(6f);
            var ball = level.Balls[0];
            ball.Position = new Vector3(x, 0f, z);
            ball.Velocity = new Vector3(dx, 0f, dz) * 15f;

            GameHost.Run(0.3f);

            Assert.Equal((health, after), (shield.Health, shield.Orientation));
        }

        [Fact]
        public void ABreedersDeathSendsFourChildrenOutThatStopShortOfBricksAndMustBeBrokenToWin()
        {
            var level = Load(7);

            Kill(At(level, 0f, 6f));
            Wait(1.5f);

            var units = level.GetBricks().OfType<BreederBrickUnit>().Select(b => (Math.Round(b.transform.position.x), Math.Round(b.transform.position.z)));
            Assert.Equal(new[] { (-1.0, 6.0), (0.0, 1.0), (0.0, 8.0), (5.0, 6.0) }, units.OrderBy(p => p));
            foreach (var brick in level.GetBricks().Where(b => !(b is BreederBrickUnit)).ToArray())
            {
                Kill(brick);
            }
            Assert.False(LevelPlay.Until(() => LevelPlay.Phase(LevelPhase.Win), 1f));
        }

        [Theory]
        [InlineData(5, "health", 3)]
        [InlineData(10, "bricks", 2)]
        public void TheKingEntersItsNextPhaseAtItsHealthOrDestroyedBricksThreshold(int house, string trigger, int amount)
        {
            var level = Load(house);
            var king = King(level);
            Hold(level);
            if (trigger == "health")
            {
                king.CauseDamage(amount - 1, true);
                Assert.Equal(1, Phase(king));
                king.CauseDamage(1, true);
            }
            else
            {
                Kill(level.GetBricks()[0]);
                Assert.Equal(1, Phase(king));
                Kill(level.GetBricks()[0]);
            }
            Assert.Equal(2, Phase(king));
        }

        // House 15's king: a state at 40 s listed before the one at half health; one more at 41 s listed after that.
        [Fact]
        public void AKingsTimeStateListedAfterThePhaseItsHealthReachedStillComesAtItsTime()
        {
            var level = Load(15);
            var king = King(level);
            var states = king.Config.KingStates;
            king.Config.KingStates = states.Append(new KingState { Id = 3, KingTriggerType = KingTriggerType.TimeFromStartInSeconds, ConditionValue = 41, KingBrickConfigData = states[2].KingBrickConfigData }).ToArray();
            Hold(level);

            king.CauseDamage(5, true);

            Assert.Equal(3, Phase(king));
            Assert.True(LevelPlay.Until(() => Phase(king) == 4, 45f));
        }

        [Fact]
        public void TheKingsSuperHitStunsThePaddleAndItsAntibonusesFallFromIt()
        {
            var level = Load(5);
            var king = King(level);
            Hold(level, true);

            var superHit = Wiring.Get<SuperHitSkill>(king, "_superHitSkill");
            Assert.Contains(Enumerable.Range(0, 5), _ =>
            {
                superHit.Activate();
                return LevelPlay.Until(() => level.Paddle.Rope.IsHitted, 0.75f);
            });
            Wiring.Get<SpownBonusesSkillBase>(king, "_antibonusesSkill").Activate();
            Assert.True(LevelPlay.Until(() => level.PrefabFactory.InstantiatedBonuses.Any(b => b.Mode == BonusMode.SmallBall || b.Mode == BonusMode.QuickBall || b.Mode == BonusMode.FallingPaddle), 4f));
        }

        [Theory]
        [InlineData(BonusMode.BigBall)]
        [InlineData(BonusMode.SmallBall)]
        [InlineData(BonusMode.QuickBall)]
        [InlineData(BonusMode.SlowBall)]
        [InlineData(BonusMode.ExtraBalls)]
        [InlineData(BonusMode.StickyPaddle)]
        [InlineData(BonusMode.FallingPaddle)]
        public void EachBonusChangesTheBallOrThePaddleUntilTheBallIsLostAndWorksAgainWithTheNextBall(BonusMode mode)
        {
            var level = Load(8);
            Launch(7f);
            var ball = level.Balls[0];
            var (radius, speed) = (ball.Radius, ball.Velocity.magnitude);

            Assert.True(level.SetBonus(level.PrefabFactory.GetBonusPrefab(mode)));

            var changed = mode switch
            {
                BonusMode.BigBall => ball.Radius == 2f * radius && ball.Damage == 2,
                BonusMode.SmallBall => ball.Radius == 0.5f * radius,
                BonusMode.QuickBall => Math.Abs(ball.Velocity.magnitude - 2f * speed) < 0.01f,
                BonusMode.SlowBall => Math.Abs(ball.Velocity.magnitude - 0.5f * speed) < 0.01f,
                BonusMode.ExtraBalls => level.Balls.Count == 3,
                BonusMode.StickyPaddle => level.Paddle.Sticky,
                _ => GameObject.Find("FieldIce") != null && level.Paddle.Speed == 1.5f
            };
            Assert.True(changed);
            foreach (var b in level.Balls.ToArray())
            {
                b.Die();
            }
            Assert.Equal((radius, 1, false, 0, null, 0f), (ball.Radius, ball.Damage, level.Paddle.Sticky, Object.FindObjectsOfType<GunPaddle>().Length, GameObject.Find("FieldIce"), level.Paddle.Speed));
            Assert.True(LevelPlay.Until(() => LevelPlay.Phase(LevelPhase.SelectBall)));
            Launch(7f);
            Assert.True(level.SetBonus(level.PrefabFactory.GetBonusPrefab(mode)));
        }

        [Theory]
        [InlineData(SpellCategory.Wall)]
        [InlineData(SpellCategory.SlowTime)]
        [InlineData(SpellCategory.Earthshake)]
        public void ASpellCastBeforeTheLaunchCostsOneAndDoesItsWork(SpellCategory category)
        {
            var level = Load(10);
            var spell = level.GetSpellController(category).Spell;
            var bricks = level.GetBricks().ToDictionary(b => b, b => b.Health);

            spell.Activate();
            Wait(3f);

            Assert.Equal(2, Game.Player.GetSpellCount(category));
            switch (category)
            {
                case SpellCategory.Wall:
                    Assert.True(Object.FindObjectOfType<Decoration>().FenceCollider.BoxCollider.enabled);
                    spell.Deactivate();
                    Assert.Equal(3, Game.Player.GetSpellCount(category));
                    break;
                case SpellCategory.SlowTime:
                    LevelPlay.Launch(6f);
                    var ball = level.Balls[0];
                    (ball.Position, ball.Velocity) = (new Vector3(0f, 0f, -9f), new Vector3(0f, 0f, -15f));
                    GameHost.Run(0.05f);
                    Assert.Equal(7.5f, ball.Velocity.magnitude, 2);
                    (ball.Position, ball.Velocity) = (Vector3.zero, new Vector3(0f, 0f, 15f));
                    GameHost.Run(0.05f);
                    Assert.Equal(15f, ball.Velocity.magnitude, 2);
                    break;
                default:
                    Assert.All(bricks, b => Assert.Equal(b.Value - 1, b.Key.Health));
                    break;
            }
        }

        [Fact]
        public void OnlyBombingCanBeCastOnceTheBallIsOnItsWay()
        {
            var level = Load(4);
            Hold(level);

            foreach (var category in new[] { SpellCategory.Wall, SpellCategory.SlowTime, SpellCategory.Earthshake, SpellCategory.Bombing })
            {
                level.GetSpellController(category).Spell.Activate();
            }

            Assert.Equal(new[] { 3, 3, 3, 2 }, new[] { SpellCategory.Wall, SpellCategory.SlowTime, SpellCategory.Earthshake, SpellCategory.Bombing }.Select(Game.Player.GetSpellCount));
        }

        [Fact]
        public void ComboLightningWithNoBrickToStrikeEndsAtOnceAndStopsItsSound()
        {
            var level = Load(10);
            Hold(level);
            foreach (var brick in level.GetBricks().Where(b => !(b is KingBrick)).ToArray())
            {
                Kill(brick);
            }

            Hit(level, 4);
            Wait(1f);

            Assert.Equal(2, level.ComboManager.MaxLevel);
            Wiring.Get<EventInstance>(Object.FindObjectOfType<LightingSpell>(), "_lightningSoundEffect").getPlaybackState(out var sound);
            Assert.Equal(PLAYBACK_STATE.STOPPED, sound);
        }

        // Past house 2 (or once the house is won) the combo shows its effects: the job's test on house 10.
        [Fact]
        public void OnHouseTwoNotYetWonTheComboRaisesItsLevelWithoutItsEffects()
        {
            var level = Load(2);
            Hold(level);

            Hit(level, 4);

            Assert.Equal((1, false), (level.ComboManager.CurrentLevel, Object.FindObjectOfType<ComboTextController>() != null));
        }

        [Fact]
        public void EveryFourHitsRaiseTheComboWhichFadesAfterAPauseInHitsAndStartsAgainWithTheNextBall()
        {
            var level = Load(4);
            Hold(level);
            Hit(level, 5);

            GameHost.Run(1.5f);
            Assert.Equal((1, 0.25f), (level.ComboManager.CurrentLevel, level.ComboManager.CurrentProgress));
            GameHost.Run(1.5f);
            Assert.True(level.ComboManager.CurrentProgress < 0.25f);
            level.Balls[0].Die();
            Assert.True(LevelPlay.Until(() => LevelPlay.Phase(LevelPhase.SelectBall)));
            Assert.Equal((0, 0f), (level.ComboManager.CurrentLevel, level.ComboManager.CurrentProgress));
        }

        [Fact]
        public void AComboThatReachedItsLastLevelStartsAgainWithTheNextBall()
        {
            var level = Load(10);
            Hold(level);
            Hit(level, 12);
            level.Balls[0].Die();
            Assert.True(LevelPlay.Until(() => LevelPlay.Phase(LevelPhase.SelectBall)));

            Hold(level);
            Hit(level, 4);
            Assert.Equal(1, level.ComboManager.CurrentLevel);
        }

        #endregion
    }
}
