using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Welvalin.Arkanoid.InfoCard;
using Welvalin.Balls.Enums;
using Welvalin.BuyBallPanel;
using Welvalin.Dialogs;
using Welvalin.Host;
using Welvalin.Host.Scenes;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Balls;
using Welvalin.UI.Arkanoid.Pause;
using Welvalin.UI.Shop;
using Welvalin.UI.StartLevelPopUp;
using Xunit;
using Object = UnityEngine.Object;

namespace Welvalin.Tests
{
    using EndLevelPanel = Welvalin.EndLevelPanel.EndLevelPanel;
    using Level = Welvalin.Arkanoid.Level;

    // A level played as a player does: from the map with taps, drags and clicks.
    public static class LevelPlay
    {
        public static Level Level => Object.FindObjectOfType<Level>();

        public static T Open<T>() where T : PanelBase => Object.FindObjectsOfType<T>().FirstOrDefault(p => p.IsOpened);

        // Runs the game until the condition holds, tapping away the dialogs and (unless told not to) the info cards on the way.
        public static bool Until(Func<bool> condition, float seconds = 40f, bool closeCards = true)
        {
            for (var t = 0f; t < seconds; t += 0.25f)
            {
                if (condition())
                {
                    return true;
                }
                if (DialogsController.Instance.IsHasOpenDialogs())
                {
                    GameHost.RunCommand("click Dialog");
                }
                var card = Object.FindObjectOfType<BaseInfoController>();
                if (closeCards && card != null)
                {
                    GameHost.RunCommand($"click {card.GetType().Name}/closeButton");
                }
                GameHost.Run(0.25f);
            }
            return condition();
        }

        // From the map: tap the house, Play.
        public static void PressPlay(int house)
        {
            Until(() => !DialogsController.Instance.IsHasOpenDialogs());
            var position = Object.FindObjectsOfType<LevelController>().Single(l => l.Id == house).transform.position;
            GameHost.RunCommand($"tap {position.x} {position.z}");
            Assert.True(Until(() => Open<StartLevelModal>() != null));
            GameHost.RunCommand("click playTabButton");
        }

        // From the map: the level's intro runs until the ball waits on its start point.
        public static Level Enter(int house)
        {
            PressPlay(house);
            Assert.True(Until(() => Level != null && Level.LevelPhase == LevelPhase.SelectBall && !Level.Paused));
            return Level;
        }

        // The game's own way in without the map's modal (SceneManager.LoadLevel, as StartLevelModal does).
        public static Level Load(int house)
        {
            Game.SceneManager.LoadLevel(house);
            Assert.True(Until(() => Level != null && Level.LevelPhase == LevelPhase.SelectBall && !Level.Paused));
            return Level;
        }

        // A drag from the ball away from the aim; dx > 0 aims to the right of straight up.
        public static void Launch(float dx = 0f) =>
            GameHost.RunCommand(FormattableString.Invariant($"drag {LevelSceneBuilder.BallStart.x} {LevelSceneBuilder.BallStart.z} {-dx} {LevelSceneBuilder.BallStart.z - 3f}"));

        public static void DrawPaddle(float from = -4f, float to = 4f) => GameHost.RunCommand($"drag {from} -10 {to} -10");

        public static bool Phase(LevelPhase phase) => Level.LevelPhase == phase;

        // Launches that miss the house 1 bricks: each ball comes back down past the paddle zone.
        public static void LoseBall(int balls = 1)
        {
            for (var i = 0; i < balls; i++)
            {
                var left = Level.BallsLeft;
                Launch(1f);
                Assert.True(Until(() => Level.BallsLeft < left && (Phase(LevelPhase.SelectBall) || Phase(LevelPhase.Loose))));
            }
        }

        public static void WinHouse1()
        {
            Enter(1);
            Launch();
            DrawPaddle();
            Assert.True(Until(() => Open<EndLevelPanel>() != null));
            GameHost.RunCommand("click takeRewardButton");
            Assert.True(Until(() => Play.OnMap(1)));
        }
    }

    public class LevelTests
    {
        #region Jobs

        [Fact]
        public void FromTheMapTheHousesLevelIsBuiltAndTheIntroEndsInSelectBall()
        {
            Play.Offline();

            LevelPlay.PressPlay(1);

            Assert.True(LevelPlay.Until(() => LevelPlay.Level != null, closeCards: false));
            var level = LevelPlay.Level;
            Assert.Equal("Empty", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(LevelPhase.Intro, level.LevelPhase);
            Assert.Equal(new[] { 2f, 4f, 6f }, level.GetBricks().Select(b => b.transform.position.z).OrderBy(z => z));
            Assert.True(LevelPlay.Until(() => LevelPlay.Phase(LevelPhase.SelectBall)));
            Assert.Equal(LevelSceneBuilder.BallStart, Assert.Single(level.Balls).Position);
            Assert.True(level.BallController.IsOpened);
            Assert.Equal("5/5", Object.FindObjectOfType<BallsCountPanel>().GetComponentsInChildren<TextMeshProUGUI>(true).Single().text);
        }

        [Fact]
        public void ADragFromTheBallLaunchesItAndSpendsThePlayersBall()
        {
            Play.Offline();
            Game.Player.IncreaseBallCount(BallCategory.Fire, BonusIncreaseType.Buy, 2);
            var level = LevelPlay.Enter(1);
            Assert.Equal(BallCategory.Fire, level.Balls[0].Category);

            LevelPlay.Launch();

            Assert.Equal(LevelPhase.Game, level.LevelPhase);
            Assert.True(level.Balls[0].Velocity.z > 0f && Math.Abs(level.Balls[0].Velocity.x) < 0.01f);
            Assert.Equal(new[] { BallCategory.Fire }, level.LaunchedBalls);
            Assert.Equal(1, Game.Player.GetBallCount(BallCategory.Fire));
        }

        [Fact]
        public void APaddleDrawnInTheZoneSendsTheBallBackUp()
        {
            Play.Offline();
            var level = LevelPlay.Enter(1);
            LevelPlay.Launch();

            LevelPlay.DrawPaddle();

            Assert.True(level.Paddle.IsCompleted());
            Assert.True(level.PaddleZone.IsInsideZone(level.Paddle.Origin));
            Assert.True(LevelPlay.Until(() => level.GetBricks().Length == 1));
            Assert.Equal(5, level.BallsLeft);
            Assert.Equal(1, level.PaddleUseCount);
        }

        [Fact]
        public void ABrokenBrickDropsItsResourceAndThePaddleCatchesIt()
        {
            Play.Offline();
            Game.MapManager.GetHouseById(4).CompleteLevel(1);
            var level = LevelPlay.Load(2);
            LevelPlay.Launch();
            LevelPlay.DrawPaddle(-6f, 6f);

            Assert.True(LevelPlay.Until(() => level.GetBricks().Length == 4, closeCards: false));
            var resource = Assert.Single(level.PrefabFactory.ActiveResources);
            Assert.Equal((ResourceType.Elixir, 2), (resource.ResourceType, resource.ResourceCount));
            Assert.True(LevelPlay.Until(() => level.CollectedResources[ResourceType.Elixir] >= 2));
        }

        [Fact]
        public void ABallThatBreaksABrickOpeningAnInfoCardComesBackDownAfterTheCard()
        {
            Play.Offline();
            Game.MapManager.GetHouseById(4).CompleteLevel(1);
            var level = LevelPlay.Load(2);
            LevelPlay.Launch();

            Assert.True(LevelPlay.Until(() => Object.FindObjectOfType<ResourceInfoController>() != null, closeCards: false));
            Assert.True(level.Paused);
            GameHost.RunCommand("click ResourceInfoController/closeButton");

            Assert.True(level.Balls[0].Velocity.z < 0f);
            Assert.Equal(4, level.GetBricks().Length);
        }

        [Fact]
        public void AnInfoCardOpenedByTheWinningBrickCountsTheWinOnceWhenClosed()
        {
            Play.Offline();
            var house = Game.MapManager.GetHouseById(4);
            house.CompleteLevel(1);
            var level = LevelPlay.Load(4);
            LevelPlay.Launch();
            var score = Game.Player.TotalScore;
            foreach (var brick in level.GetBricks())
            {
                brick.CauseDamage(brick.Health, true);
            }

            Assert.True(LevelPlay.Until(() => Object.FindObjectOfType<ResourceInfoController>() != null, closeCards: false));
            Assert.Equal(LevelPhase.Win, level.LevelPhase);
            GameHost.RunCommand("click ResourceInfoController/closeButton");
            Assert.True(LevelPlay.Until(() => LevelPlay.Open<EndLevelPanel>() != null));
            Assert.Equal((2, score + level.TotalPoints), (house.TimesCompleted, Game.Player.TotalScore));
        }

        [Fact]
        public void TheLastBrickWinsTheLevelAndTheEndPanelQueuesTheRewardsAndReturnsToTheMap()
        {
            Play.Offline();
            var level = LevelPlay.Enter(1);
            LevelPlay.Launch();
            LevelPlay.DrawPaddle();

            Assert.True(LevelPlay.Until(() => LevelPlay.Open<EndLevelPanel>() != null));
            Assert.Equal(LevelPhase.Win, level.LevelPhase);
            var house = Game.MapManager.GetHouseById(1);
            Assert.Equal((1, level.TotalPoints), (house.TimesCompleted, house.Points));
            Assert.True(level.TotalPoints > 0);
            var reward = Game.Player.GetNextReward();
            Assert.Equal(1, reward.LevelId);
            Assert.Contains(reward.Rewards, r => r.ResourceType == ResourceType.Coin && r.Value == 20);
            Assert.True(LevelPlay.Open<EndLevelPanel>().transform.Find("winPanel").gameObject.activeSelf);
            GameHost.RunCommand("click takeRewardButton");
            Assert.True(LevelPlay.Until(() => Play.OnMap(1)));
            Assert.Equal(HouseStatus.Current, Game.MapManager.GetHouseById(2).Status);
        }

        [Fact]
        public void TheLastLostBallOffersATurnAndGivingUpLosesTheLevel()
        {
            Play.Offline();
            var level = LevelPlay.Enter(1);
            LevelPlay.LoseBall(5);

            Assert.True(LevelPlay.Until(() => LevelPlay.Open<BuyTurnPanel>() != null));
            Assert.Equal(LevelPhase.Loose, level.LevelPhase);
            GameHost.RunCommand("click BuyTurnPanel/closeButton");
            Assert.True(LevelPlay.Until(() => LevelPlay.Open<EndLevelPanel>() != null));
            Assert.True(LevelPlay.Open<EndLevelPanel>().transform.Find("losePanel").gameObject.activeSelf);
            Assert.Equal((0, 1), (Game.MapManager.GetHouseById(1).TimesCompleted, Game.MapManager.GetHouseById(1).TimesLost));
            GameHost.RunCommand("click exitButton");
            Assert.True(LevelPlay.Until(() => Play.OnMap(1)));
        }

        [Fact]
        public void ClosingTheShopOpenedForATurnLosesTheLevelAndHidesTheResourcesAsGivingUpDoes()
        {
            Play.Offline();
            LevelPlay.Enter(1);
            LevelPlay.LoseBall(5);
            Assert.True(LevelPlay.Until(() => LevelPlay.Open<BuyTurnPanel>() != null));

            GameHost.RunCommand("click buyWithCoins");
            Assert.True(LevelPlay.Until(() => LevelPlay.Open<ShopPanel>() != null));
            GameHost.RunCommand("click ShopPanel");

            Assert.True(LevelPlay.Until(() => LevelPlay.Open<EndLevelPanel>() != null));
            Assert.False(Wiring.Get<GameObject>(Object.FindObjectOfType<ResourceController>(), "_panel").activeSelf);
            Assert.True(Wiring.Get<Button>(Object.FindObjectOfType<PauseModalController>(), "_pauseButton").gameObject.activeSelf);
        }

        // The counter runs at its speed, 100 a second: the 20 coins of house 1 in a fifth of a second.
        [Fact]
        public void TheEndPanelCountsTheRewardUpAtItsSpeed()
        {
            Play.Offline();
            LevelPlay.Enter(1);
            LevelPlay.Launch();
            LevelPlay.DrawPaddle();
            Assert.True(LevelPlay.Until(() => Object.FindObjectOfType<EndLevelPanel>() != null));

            var count = Object.FindObjectOfType<EndLevelPanel>().transform.Find("winPanel/rewards/rewards1/resource0").GetComponentInChildren<TMP_Text>();
            for (var frame = 0; frame < 60 && count.text == "0"; frame++)
            {
                GameHost.Run(Engine.FrameTime);
            }
            GameHost.Run(0.25f);
            Assert.Equal("20", count.text);
        }

        [Theory]
        [InlineData("click pauseButton")]
        [InlineData("key Escape")]
        [InlineData("pause")]
        public void PauseStopsTheLevelUntilContinuedAndLeavesItForTheMap(string open)
        {
            Play.Offline();
            var level = LevelPlay.Enter(1);
            LevelPlay.Launch();

            GameHost.RunCommand(open);
            if (open == "pause")
            {
                GameHost.RunCommand("resume");
            }
            Assert.True(LevelPlay.Until(() => LevelPlay.Open<PauseModal>() != null, 2f));
            var ball = level.Balls[0].Position;
            GameHost.Run(1f);
            Assert.True(level.Paused);
            Assert.Equal(ball, level.Balls[0].Position);
            GameHost.RunCommand("click resumeButton");
            GameHost.Run(1f);
            Assert.False(level.Paused);
            Assert.NotEqual(ball, level.Balls[0].Position);

            GameHost.RunCommand("click pauseButton");
            GameHost.RunCommand("click goToMapButton");
            Assert.True(LevelPlay.Until(() => Play.OnMap(1)));
        }

        [Fact]
        public void AnInfoCardShowsOnceAndTheSaveRemembersIt()
        {
            var save = Play.Offline();
            LevelPlay.WinHouse1();
            Game.Player.IncreaseBallCount(BallCategory.Fire, BonusIncreaseType.Buy, 1);
            LevelPlay.Until(() => !DialogsController.Instance.IsHasOpenDialogs());
            Game.SceneManager.LoadLevel(1);

            Assert.True(LevelPlay.Until(() => Object.FindObjectOfType<BallInfoController>() != null, closeCards: false));
            Assert.True(LevelPlay.Level.Paused);
            GameHost.RunCommand("click BallInfoController/closeButton");
            Assert.Contains("Ball_Fire", Play.Read(save, "Player.json")["ShowedInfoCards"].list.Select(c => c.str));
            Assert.True(LevelPlay.Until(() => LevelPlay.Phase(LevelPhase.SelectBall) && !LevelPlay.Level.Paused, closeCards: false));

            Play.Offline(save);
            Game.Player.IncreaseBallCount(BallCategory.Fire, BonusIncreaseType.Buy, 1);
            LevelPlay.Until(() => !DialogsController.Instance.IsHasOpenDialogs());
            Game.SceneManager.LoadLevel(1);
            var shown = false;
            Assert.True(LevelPlay.Until(() => (shown |= Object.FindObjectOfType<BallInfoController>() != null) || LevelPlay.Level?.LevelPhase == LevelPhase.SelectBall, closeCards: false));
            Assert.False(shown);
        }

        #endregion

        #region Rules

        [Theory]
        [InlineData(BallCategory.Simple, 1)]
        [InlineData(BallCategory.Fire, 0)]
        public void ABallHitTakesItsDamageFromTheBricksHealth(BallCategory ball, int healthLeft)
        {
            Play.Offline();
            if (ball == BallCategory.Fire)
            {
                Game.Player.IncreaseBallCount(BallCategory.Fire, BonusIncreaseType.Buy, 1);
            }
            var level = LevelPlay.Load(6);
            var brick = level.GetBricks().Single(b => b.transform.position == new Vector3(0f, 0f, 2f));
            Assert.Equal(2, brick.Health);

            LevelPlay.Launch();
            LevelPlay.Until(() => level.Balls.Count == 0 || level.Balls[0].Velocity.z < 0f);

            Assert.Equal(healthLeft, brick.Health);
            Assert.Equal(healthLeft > 0, level.GetBricks().Contains(brick));
        }

        [Fact]
        public void ATurnBoughtByVideoGivesOneMoreBallAndItsLossOffersTheTurnAgain()
        {
            Play.Offline();
            var level = LevelPlay.Enter(1);
            LevelPlay.LoseBall(5);
            Assert.True(LevelPlay.Until(() => LevelPlay.Open<BuyTurnPanel>() != null));

            GameHost.RunCommand("click BuyTurnPanel/advButton/watchAndGetRewardButton");

            Assert.True(LevelPlay.Until(() => LevelPlay.Phase(LevelPhase.SelectBall)));
            Assert.Equal((1, 1), (level.BallsLeft, level.AdditionalBall));
            Assert.Single(level.Balls);
            LevelPlay.LoseBall();
            Assert.True(LevelPlay.Until(() => LevelPlay.Open<BuyTurnPanel>() != null));
            Assert.Equal(LevelPhase.Loose, level.LevelPhase);
        }

        [Fact]
        public void AfterTheLaunchPhasesGoGameBallDiedSelectBallGameWinAndPointsCountTimePaddleAndBalls()
        {
            Play.Offline();
            var level = LevelPlay.Enter(1);
            var phases = new List<LevelPhase>();
            level.OnLevelPhaseChanged += phases.Add;

            LevelPlay.LoseBall();
            LevelPlay.Launch();
            LevelPlay.DrawPaddle();
            Assert.True(LevelPlay.Until(() => LevelPlay.Open<EndLevelPanel>() != null));

            Assert.Equal(new[] { LevelPhase.Game, LevelPhase.BallDied, LevelPhase.SelectBall, LevelPhase.Game, LevelPhase.Win }, phases);
            var statistic = level.LevelStatistic.GetStatistic();
            var time = float.Parse(statistic["play_time"], CultureInfo.CurrentCulture);
            int Score(float lost) => Math.Max(1, Mathf.RoundToInt(50f - 0.5f * lost));
            Assert.Equal(("1", "2"), (statistic["paddle_completed"], statistic["ball_launches"]));
            Assert.Equal(Score(time) + Score(1) + Score(2), level.Points);
            Assert.Equal(level.Points * (level.ComboManager.MaxLevel + 1), level.TotalPoints);
        }

        #endregion
    }
}
