using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.EventSystems;
using Welvalin.App.Achievments;
using Welvalin.App.Server.Managers;
using Welvalin.Balls.Enums;
using Welvalin.Dialogs;
using Welvalin.Enums;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Host;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Quests;
using Welvalin.Quests.Behaviour;
using Welvalin.Quests.Enums;
using Welvalin.Quests.MiddleTimeQuests;
using Welvalin.Quests.Rewards;
using Welvalin.Quests.SmallTimeQuests;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Triggers;
using Welvalin.Tutorial;
using Welvalin.UI;
using Welvalin.UI.Facebook;
using Xunit;
using Object = UnityEngine.Object;

namespace Welvalin.Tests
{
    // Issue 7: quests, rewards, triggers, dialogs, tutorial and achievements, from the host's start. Where a test needs no
    // play, a house's win and the map's opening come as the level and the map send them (LevelCompleteMessage, OpenEpisodeMessage).
    public class QuestsTests
    {
        private static List<Quest> Active => QuestController.Instance.GetActiveQuests();

        private static void OpenMap() => Play.Send(new OpenEpisodeMessage(1));

        private static string Dialog() => GameHost.Show().Split('\n').FirstOrDefault(l => l.StartsWith("dialog "));

        private static string[] PanelQuests() => Object.FindObjectOfType<QuestPopUpPanel>().QuestItems.Select(i => i.Quest.Name).ToArray();

        private static Quest Quest(string name) => Active.FirstOrDefault(q => q.Name == name);

        private static string Item(string quest) => (Object.FindObjectOfType<QuestPopUpPanel>().QuestItems.FindIndex(i => i.Quest.Name == quest) + 1).ToString();

        // A day passes: the save's last quest refresh lies two days back.
        private static void DayPasses(string save)
        {
            GameHost.RunCommand("pause");
            var file = Path.Combine(save, "Player.json");
            var date = DateTime.Now.AddDays(-2).ToBinary().ToString();
            File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "\"LastRefreshDate\"\\s*:\\s*-?\\d+", "\"LastRefreshDate\" : " + date));
        }

        private static bool Done(TutorialType type) => TutorialController.Instance.FindTutorialByType(type).IsComplete;

        private static List<string> Achievements() => Play.Listen(MessageType.AchievmentComplete, m => ((AchievmentCompleteMessage)m).Achievment.Id);

        // A fresh game service account, then a start and the settings' achievements button, which signs in; returns the save folder.
        private static string StartSignedIn()
        {
            var save = Play.Ready();
            Play.Click("SettingsButton/button");
            Play.Click("achievments");
            Play.Click("SettingsModal/closeButton");
            return save;
        }

        #region Jobs

        [Fact]
        public void QuestsStartOnTheirTriggersListInThePanelAndComeBackFromTheSave()
        {
            var save = Play.Ready();
            Assert.Equal(new[] { "UnlockEpisode2" }, PanelQuests());
            Assert.Equal(QuestState.Started, Quest("UnlockEpisode2").QuestState);
            Assert.Equal(InteractionObjectConsumable.None, Game.MapManager.GetHouseById(3).Consumable);

            Play.Won(1, 2);

            Assert.Equal(new[] { "UnlockEpisode2", "WatchVideos", "UpgradeElixirFarm" }, PanelQuests());
            Assert.Equal(InteractionObjectStatus.Damaged, Game.MapManager.GetInteractionObjectByAlias(InteractionObjectAlias.ElixirFarmEpisode1).Status);
            Assert.Equal((InteractionObjectConsumable)1, Game.MapManager.GetHouseById(3).Consumable);
            Assert.Contains("quest 3 UpgradeElixirFarm (MiddleTime): Started, 1/2", GameHost.Show());

            Play.Restart(save);

            var farm = (UpgradeBuildingQuest)Quest("UpgradeElixirFarm");
            Assert.Equal(QuestState.Started, farm.QuestState);
            Assert.Equal(new[] { true, false }, farm.LevelsList.Select(l => l.IsComplete));
            Assert.Contains("UnlockEpisode2", PanelQuests());
            GameHost.RunCommand("pause");
            Assert.Equal(Active.Select(q => BitConverter.ToString(q.Id.ToByteArray())).OrderBy(id => id),
                Play.Read(save, "Player.json")["ActiveQuests"].list.Select(id => id.str).OrderBy(id => id));
            Assert.Null(Active.OfType<SmallTimeQuest>().FirstOrDefault());

            DayPasses(save);
            Play.Offline(save);

            var daily = Assert.Single(Active.OfType<SmallTimeQuest>());
            Assert.Equal("Daily", daily.Name);
            Assert.Equal(QuestState.Started, daily.QuestState);
            Assert.Equal(1, daily.GetCurrentLevelId());
            Assert.Contains("Daily", PanelQuests());
        }

        [Fact]
        public void AFinishedQuestsRewardGoesIntoTheStockAndTheVideoDoublesIt()
        {
            var save = Play.Ready();
            Play.Won(1, 2);
            DayPasses(save);
            Play.Ready(save);
            Play.Click("FacebookConnectModal/closeButton");
            Play.Won(1);
            Assert.Equal(QuestState.Finished, Quest("Daily").QuestState);
            var coins = Game.Player.Coin;
            Assert.Equal("", Play.Click(Item("Daily") + "/take"));
            Assert.Equal(coins + 50, Game.Player.Coin);
            Assert.Null(Quest("Daily"));
            Assert.DoesNotContain("Daily", PanelQuests());

            Play.Click(Item("WatchVideos") + "/go");
            Play.Click(Item("WatchVideos") + "/go");
            GameHost.Run(2f);
            Assert.Equal(QuestState.Finished, Quest("WatchVideos").QuestState);
            OpenMap();
            var crystals = Game.Player.Crystal;
            Assert.Equal("", Play.Click(Item("WatchVideos") + "/ad/watchAndGetRewardButton"));
            GameHost.Run(2f);
            Assert.Equal(crystals + 4, Game.Player.Crystal);
            Assert.Null(Quest("WatchVideos"));
        }

        [Fact]
        public void GoToQuestMovesTheMapToItsTarget()
        {
            Play.Ready();

            Play.Click("questsButton");
            Play.Click(Item("UnlockEpisode2") + "/go");
            GameHost.Run(1f);

            var house5 = Object.FindObjectsOfType<Map.Scripts.Controllers.LevelController>().Single(l => l.Id == 5).transform.position;
            Assert.Equal(house5.x, Object.FindObjectOfType<ScrollableCamera>().transform.position.x, 3);
            Assert.Equal(house5.x, QuestArrow.Instance.transform.position.x, 3);
            Assert.Contains("quest arrow at " + house5.x + " " + house5.z, GameHost.Show());
        }

        [Fact]
        public void DialogIsShownAdvancedByClicksRememberedAndTheMapToldWhenNoneIsLeft()
        {
            var save = Play.Offline();
            Assert.Equal("dialog 1: king: Dialogs/d1_s4_k_1_0_3", Dialog());
            Play.Click("Dialog");
            Assert.Equal("dialog 1: ball: Dialogs/d1_s1_b_1_0_3", Dialog());
            Play.Click("Dialog");
            Assert.Null(Dialog());
            Assert.True(DialogsController.Instance.FindDialogById(1).IsComplete);

            var nothingLeft = Play.Listen(MessageType.DialogNothingToShow, m => m);
            OpenMap();
            Assert.Single(nothingLeft);
            Assert.Null(Dialog());

            Play.Won(1);
            Play.Restart(save);
            Assert.True(Play.Read(save, "Player.json")["Dialogs"].list.First(d => d["Id"].i == 1)["DialogComplete"].b);
            Assert.StartsWith("dialog 3:", Dialog());
        }

        // Two taps while the king's bubble closes for the ball's text: the second waits for that text.
        [Fact]
        public void ASecondTapWhileTheSpeakerChangesSkipsNoText()
        {
            Play.Offline();
            var dialog = Object.FindObjectOfType<DialogBehaviour>().gameObject;
            ExecuteEvents.Tap(dialog);
            ExecuteEvents.Tap(dialog);
            GameHost.Run(1f);

            Assert.Equal("dialog 1: ball: Dialogs/d1_s1_b_1_0_3", Dialog());
            Assert.False(DialogsController.Instance.FindDialogById(1).IsComplete);
        }

        [Fact]
        public void LaunchBallStepRunsInHouse1AndItsEndAllowsSaving()
        {
            var save = Play.Ready();
            GameHost.RunCommand("pause");
            Assert.False(File.Exists(Path.Combine(save, "Player.json")));
            var completed = Play.Listen(MessageType.TutorialComplete, m => ((EventSystem.Messages.Tutorial.TutorialCompleteMessage)m).TutorialType);

            LevelPlay.Enter(1);
            Assert.True(DialogsController.Instance.FindDialogById(2).IsComplete);
            Assert.Equal(new[] { TutorialType.LaunchBallAndUsePaddleTutorial }, completed);
            Assert.False(TutorialController.Instance.IsSaveAllowed());
            LevelPlay.Launch();
            LevelPlay.DrawPaddle();
            Assert.True(LevelPlay.Until(() => LevelPlay.Open<EndLevelPanel.EndLevelPanel>() != null));

            Assert.True(TutorialController.Instance.IsSaveAllowed());
            GameHost.RunCommand("pause");
            Assert.True(Play.Read(save, "Player.json")["Tutorial"].list.First(t => t["Id"].i == 1)["DialogComplete"].b);
        }

        [Fact]
        public void BombingSpellStepShowsTheSpellWithItsDialogsInHouse3()
        {
            Play.Ready();
            Play.Won(1, 2);
            var level = LevelPlay.Load(3);
            Assert.DoesNotContain("BombingSpell/button", GameHost.Show());

            foreach (var brick in level.GetBricks().Skip(3).ToArray())
            {
                brick.CauseDamage(brick.Health);
            }
            Assert.True(LevelPlay.Until(() => Dialog()?.StartsWith("dialog 8: ball:") == true, 5f, false));
            Play.SkipDialogs();
            GameHost.Run(1f);
            Assert.NotNull(Object.FindObjectOfType<Tutorial.Interactable.FingerTapOnBombingSpellButton>());
            Assert.Equal("", Play.Click("BombingSpell/button"));
            Assert.Null(Object.FindObjectOfType<Tutorial.Interactable.FingerTapOnBombingSpellButton>());

            Assert.True(LevelPlay.Until(() => Dialog()?.StartsWith("dialog 9: ball:") == true, 10f, false));
            Assert.Empty(level.GetBricks());
            Play.SkipDialogs();
            Assert.True(Done(TutorialType.BombingSpellTutorial));
        }

        [Fact]
        public void MapTutorialStepsStartOnTheirTriggersInTheirOrderAndFinish()
        {
            var save = Play.Ready();
            OpenMap();
            Play.Won(1);
            Assert.Null(Dialog());
            OpenMap();
            Assert.StartsWith("dialog 3:", Dialog());
            Play.Click("Dialog");
            Play.Click("Dialog");
            Assert.StartsWith("dialog 4:", Dialog());
            Assert.False(Done(TutorialType.FarmAndQuestPanelTutorial));
            Play.SkipDialogs();
            var farm = Game.MapManager.FindInteractionObjectBaseControllerByAlias(InteractionObjectAlias.ElixirFarmEpisode1).IconAnchor.position;
            Assert.Equal(farm.x, QuestArrow.Instance.transform.position.x, 3);
            Assert.Contains("quest panel: open", GameHost.Show());
            Assert.True(Done(TutorialType.FarmAndQuestPanelTutorial));

            Play.Won(2);
            OpenMap();
            Assert.Equal(PanelState.Opened, Object.FindObjectOfType<FacebookConnectModal>().PanelState);
            Assert.Equal(QuestState.Started, Quest("ConnectFacebook").QuestState);
            Assert.Equal("", Play.Click("connectButton"));
            GameHost.Run(1f);
            Assert.Equal(QuestState.Finished, Quest("ConnectFacebook").QuestState);
            Assert.True(Done(TutorialType.FacebookTutorial));

            Play.Won(3);
            Assert.Equal(2, Game.Player.GetRepairConsumableCount((InteractionObjectConsumable)1));
            OpenMap();
            Assert.StartsWith("dialog 5:", Dialog());
            Play.SkipDialogs();
            Assert.True(Done(TutorialType.EnoughConsumableToBuildElixirFarmTutorial));

            Play.Restart(save);
            var saved = Play.Read(save, "Player.json")["Tutorial"].list;
            Assert.Equal(new long[] { 1, 2, 4, 5 }, saved.Where(t => t["DialogComplete"].b).Select(t => t["Id"].i));
            Assert.Null(Dialog());
        }

        [Fact]
        public void AchievementsCompleteAsTheyHappenAndGoToTheGameServiceWithTheScore()
        {
            Assert.Contains("[Achievments]: Initialization...", Play.Log(() => StartSignedIn()));
            var completed = Achievements();

            Play.Won(1, 2, 3, 4, 5);

            Assert.Equal(new[] { "GPGS_ID_P3_R_PROGRESS_1" }, completed);
            Assert.True(PlayGamesPlatform.Instance.Achievements["GPGS_ID_P3_R_PROGRESS_1"].completed);
            Assert.Equal(250 * 5, PlayGamesPlatform.Instance.Scores.Last().Value);

            Play.Build(InteractionObjectAlias.ElixirFarmEpisode1);
            Assert.Equal("GPGS_ID_P3_R_RESTORE_1", completed.Last());
            Assert.Contains(Play.Log(() => Assert.Equal("", Play.Click("CompletedAcievementPanel/shareButton"))), l => l.Contains("startActivity"));
            Play.Click("CompletedAcievementPanel/closeButton");

            Play.Build(InteractionObjectAlias.MarketPlaceEpisode1);
            var market = Game.MapManager.MarketExchangePositionManager;
            var position = market.GetAllMarketPlacePositions().First(p => !p.Revolving);
            Game.Player.AddResources(position.From.Resource, position.From.Count);
            // Only the one-time position is affordable (no elixir yet): its confirm button is the active one; its time then passes.
            GameHost.RunCommand("tap 10 20");
            Play.Click("ExchangePosition(Clone)/confirmButton");
            market.ExchangeStartedTime -= position.Time;
            GameHost.Run(1f);
            GameHost.RunCommand("tap 10 23");
            GameHost.Run(1f);
            Assert.Equal("GPGS_ID_P3_R_RES_5", completed.Last());
            var logs = Play.Log(() =>
            {
                Play.Click("SettingsButton/button");
                Play.Click("achievments");
                Play.Click("leaderboard");
            });
            Assert.Contains("[GooglePlayGames] achievements shown", logs);
            Assert.Contains("[GooglePlayGames] leaderboard shown", logs);
        }

        // The long quest: house 5 won enables the episode 1 blocker, building it finishes the quest; episode 2 then counts.
        [Fact]
        public void BuildingTheEpisodeBlockerFinishesItsQuestAndEpisode2CompletesItsAchievement()
        {
            StartSignedIn();
            var completed = Achievements();
            Play.Won(1, 2, 3, 4);
            var blocker = Game.MapManager.GetInteractionObjectByAlias(InteractionObjectAlias.EpisodeBlockerEpisode1);
            Assert.Equal(InteractionObjectStatus.Disabled, blocker.Status);

            Play.Won(5);
            Assert.Equal(InteractionObjectStatus.Damaged, blocker.Status);
            Play.Build(InteractionObjectAlias.EpisodeBlockerEpisode1);

            Assert.Equal(QuestState.Finished, Quest("UnlockEpisode2").QuestState);
            Play.Send(new OpenEpisodeMessage(2));
            Assert.Contains("GPGS_ID_P3_R_PROGRESS_12", completed);
        }

        #endregion

        #region Rules

        public static IEnumerable<object[]> Triggers => new[]
        {
            Row(2, "\"BallCategory\": 2", () => Game.Player.IncreaseBallCount(BallCategory.Fire, BonusIncreaseType.Buy)),
            Row(3, "\"LevelId\": 2", () => Play.Won(1)),
            Row(4, "\"LevelId\": 1", () => Play.Won(1)),
            Row(5, "\"QuestId\": 3, \"QuestType\": 1", () => Play.Won(1)),
            Row(6, "\"QuestId\": 4, \"QuestType\": 2", () => Quest("UnlockEpisode2").QuestState = QuestState.Finished),
            Row(7, "\"EpisodeId\": 1", OpenMap),
            Row(8, "\"LevelId\": 1", () => Play.Send(new EnterToLevelMessage(1))),
            Row(9, "\"QuestId\": 3, \"QuestType\": 1, \"InteractionObjectConsumable\": 1", () => Play.Won(1, 2, 3)),
            Row(10, "\"ObjectAlias\": 11", () =>
            {
                Play.Won(1);
                Game.MapManager.GetInteractionObjectByAlias(InteractionObjectAlias.ElixirFarmEpisode1).SetWorking();
            }),
            Row(11, "\"SocialNetwork\": 0", () => App.Server.Managers.RequestsManager.Instance.LocalDataManager.ConnectFb("1", "token")),
            Row(12, "\"ObjectAlias\": 11", () => Game.Player.AddRepairConsumable((InteractionObjectConsumable)1, 2)),
            Row(13, "\"TutorialStep\": 1", () =>
            {
                Play.Won(1);
                OpenMap();
            }),
            Row(14, "\"DialogId\": 1", Play.SkipDialogs),
            Row(15, "\"TutorialType\": 4", () =>
            {
                Play.Won(1, 2, 3);
                OpenMap();
            })
        };

        private static object[] Row(int type, string keys, Action cause) => new object[] { (TriggerType)type, keys, cause };

        // Each trigger type as the data files write it fires on what the game sends, and saves itself as fired.
        [Theory]
        [MemberData(nameof(Triggers))]
        public void ATriggerFiresOnItsMessageAndIsSaved(TriggerType type, string keys, Action cause)
        {
            Play.Offline();
            var trigger = Trigger.TriggerFromJson(new JSONObject("{\"Category\": " + (int)type + ", \"IsTriggered\": false, " + keys + "}"));
            trigger.BindListener();
            Assert.False(trigger.IsTriggered);

            cause();
            GameHost.Run(1f);

            Assert.True(trigger.IsTriggered);
            Assert.True(trigger.ToJson()["IsTriggered"].b);
        }

        [Fact]
        public void ATriggerFromTheSaveFollowsTheGameAResetableOneSavesUnfiredAndNoneAndFalseNeverChange()
        {
            Play.Offline();
            var resetable = Trigger.TriggerFromJson(new JSONObject("{\"Category\": 4, \"IsTriggered\": false, \"IsResetableTrigger\": true, \"LevelId\": 1}"));
            resetable.BindListener();
            Play.Won(1);

            Assert.True(resetable.IsTriggered);
            Assert.False(resetable.ToJson()["IsTriggered"].b);
            var restored = Trigger.TriggerFromJson(new JSONObject("{\"Category\": 4, \"IsTriggered\": false, \"LevelId\": 1}"));
            restored.SetTriggerStateFromSave(false);
            Assert.True(restored.IsTriggered);
            var always = Trigger.TriggerFromJson(new JSONObject("{\"Category\": 0, \"IsTriggered\": false}"));
            always.SetTriggerStateFromSave(false);
            Assert.True(always.IsTriggered);
            var never = Trigger.TriggerFromJson(new JSONObject("{\"Category\": 1, \"IsTriggered\": false}"));
            never.SetTriggerStateFromSave(false);
            Assert.False(never.IsTriggered);
        }

        // Seen in the panel (Watched) a quest still counts; taken it is Closed: a long one never comes back; small ones take turns by weight.
        [Fact]
        public void AWatchedQuestStillFinishesATakenLongQuestStaysClosedAndNextDayTheOtherSmallQuestTakesTheFreeHouse()
        {
            var save = Play.Ready();
            Play.Won(1, 2);
            Play.Click("questsButton");
            GameHost.Run(1f);
            Assert.Equal(QuestState.Watched, Quest("WatchVideos").QuestState);

            Play.Click(Item("WatchVideos") + "/go");
            Play.Click(Item("WatchVideos") + "/go");
            GameHost.Run(2f);
            Assert.Equal(QuestState.Finished, Quest("WatchVideos").QuestState);
            var videos = QuestController.Instance.QuestManager.LongTimeQuests.Single(q => q.Name == "WatchVideos");
            Play.Click(Item("WatchVideos") + "/take");
            Assert.Equal(QuestState.Closed, videos.QuestState);
            Play.Won(1);
            OpenMap();
            Assert.Null(Quest("WatchVideos"));

            DayPasses(save);
            Play.Ready(save);
            Play.Won(1);
            Play.Click(Item("Daily") + "/take");
            Assert.Null(Quest("Daily"));
            DayPasses(save);
            Play.Offline(save);
            Assert.Equal(QuestState.Started, Quest("Antibonus").QuestState);
            Assert.Equal(1, ((SmallTimeQuest)Quest("Antibonus")).GetCurrentLevelId());
            Assert.Null(Quest("Daily"));
            Assert.Null(Quest("WatchVideos"));
            Assert.Equal(BonusMode.FallingPaddle, LevelPlay.Enter(1).DefaultLevelBonus);
        }

        [Fact]
        public void QuestsStillStartOnTheirTriggersAfterTheGameReloads()
        {
            Play.Ready();
            SplashScreen.SplashScreen.Instance.ReloadGame();
            GameHost.Run(10f);

            Play.Won(1);

            Assert.Equal(QuestState.Started, Quest("UpgradeElixirFarm").QuestState);
        }

        [Theory]
        [InlineData("{\"Category\": 2, \"Type\": 2, \"Value\": 1}", "fire balls", 1)]
        [InlineData("{\"Category\": 3, \"Type\": 1, \"Value\": 2}", "bombing spells", 2)]
        public void ABallOrSpellRewardAddsItsAmountToItsStock(string json, string stock, int amount)
        {
            Play.Offline();
            Func<int> count = stock == "fire balls" ? () => Game.Player.Balls[BallCategory.Fire] : () => Game.Player.Spells[SpellCategory.Bombing];
            var before = count();

            QuestRewardBase.RewardFromJson(new JSONObject(json)).TakeReward();

            Assert.Equal(before + amount, count());
        }

        // Upgrade achievements: "any" wants one house of the episode at the level, "all" every house.
        [Theory]
        [InlineData(HouseUpgradeAchievment.CheckType.Any, new[] { 2, 0, 0, 0, 0 }, true)]
        [InlineData(HouseUpgradeAchievment.CheckType.Any, new[] { 1, 1, 1, 1, 1 }, false)]
        [InlineData(HouseUpgradeAchievment.CheckType.All, new[] { 2, 2, 2, 2, 1 }, false)]
        [InlineData(HouseUpgradeAchievment.CheckType.All, new[] { 2, 2, 2, 2, 2 }, true)]
        public void AnUpgradeAchievementCompletesAtItsThreshold(HouseUpgradeAchievment.CheckType check, int[] levels, bool done)
        {
            Play.Offline();
            var completed = Achievements();
            new HouseUpgradeAchievment(new AchievmentId("r_upgr", new Dictionary<PublisherType, string>()), 2, 1, check).Initialize();

            var houses = Game.MapManager.GetHouseModelsByEpisode(1);
            for (var i = 0; i < houses.Length; i++)
            {
                while (houses[i].Level < levels[i])
                {
                    houses[i].UpgradeLevel();
                }
            }
            GameHost.Run(1f);

            Assert.Equal(done, completed.Any());
        }

        [Fact]
        public void AnAchievementCompletedBeforeIsRestoredOnTheSecondStartAndNotCompletedAgain()
        {
            var save = StartSignedIn();
            Play.Won(1, 2);
            Play.Build(InteractionObjectAlias.ElixirFarmEpisode1);
            Play.Restart(save);

            var log = Play.Log(() =>
            {
                RequestsManager.Instance.StartSocialLogin();
                GameHost.Run(1f);
            });

            Assert.Contains("[Achievments]: Initialization...", log);
            Assert.DoesNotContain(log, l => l.Contains("Try to unlock"));
        }

        #endregion
    }
}
