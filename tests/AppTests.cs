using System.Collections.Generic;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using FMOD.Studio;
using FMODUnity;
using PaperPlaneTools;
using Tapdaq;
using UnityEngine;
using UnityEngine.Purchasing;
using Welvalin.App.Achievments;
using Welvalin.App.Advertising;
using Welvalin.App.Notifications.Local;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Host;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Music;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.UI;
using Welvalin.UI.Facebook;
using Welvalin.UI.GetShopItemPanel;
using Welvalin.UI.Settings;
using Welvalin.UI.Share;
using Welvalin.UI.Shop;
using Welvalin.UI.StartLevelPopUp;
using Xunit;
using Object = UnityEngine.Object;

namespace Welvalin.Tests
{
    // Issue 8: shop, ads, settings, Facebook, notifications, rate app, sharing, exit and popups, debug panel.
    public class AppTests
    {
        private static List<EventInstance> _earlierSounds = new List<EventInstance>();

        // Play.Ready, the sounds of earlier runs set aside.
        private static string Start(string save = null, bool debugInfo = false)
        {
            _earlierSounds = RuntimeManager.Events.ToList();
            return Play.Ready(save, debugInfo);
        }

        private static void Restart(string save, bool debugInfo = false)
        {
            GameHost.RunCommand("pause");
            Start(save, debugInfo);
        }

        private static bool IsOpen<T>() where T : PanelBase => Object.FindObjectsOfType<T>().Any(p => p.PanelState == PanelState.Opening || p.PanelState == PanelState.Opened);

        private static bool TakeScreenOpen => Object.FindObjectOfType<TakeShopItemPanel>().transform.Find("root").gameObject.activeSelf;

        // A sound of this run (the FMOD stand-in keeps the events of earlier runs in this process) that plays.
        private static bool Playing(string path) =>
            RuntimeManager.Events.Except(_earlierSounds).Any(e => e.Path == path && e.getPlaybackState(out var s) == FMOD.RESULT.OK && s == PLAYBACK_STATE.PLAYING);

        #region Jobs

        [Fact]
        public void ShopListsThePacksAndSellsOneOnlyWhenTheStorePays()
        {
            using var server = Play.Server();
            var save = Play.NewDir();
            Play.Start(server.BaseUrl, save);
            Play.Won(1);
            var level = LevelPlay.Enter(1);
            LevelPlay.LoseBall(3);
            Assert.True(LevelPlay.Until(() => LevelPlay.Open<BuyBallPanel.BuyTurnPanel>() != null));

            Play.Click("buyWithCoins");
            GameHost.Run(1f);
            var shop = GameHost.Show();
            Assert.True(IsOpen<ShopPanel>());
            Assert.All(new[] { "Shop/pack1_name", "Shop/pack2_name", "Shop/pack3_name" }, pack => Assert.Contains(pack, shop));

            Assert.Contains(Play.Log(() => Play.Click("buyButton#2")), l => l.Contains("pack2: PaymentDeclined"));
            Assert.Equal(0, Game.Player.Coin);
            Assert.False(Game.Player.IsPaying);

            var bombs = Game.Player.GetSpellCount(SpellCategory.Bombing);
            StandInStore.PayNextPurchase();
            Play.Click("buyButton#2");
            GameHost.Run(1f);
            Assert.False(IsOpen<ShopPanel>());
            Assert.True(TakeScreenOpen);
            Assert.Equal(3000, Game.Player.Coin);
            Assert.Equal(bombs + 3, Game.Player.GetSpellCount(SpellCategory.Bombing));
            Play.Click("takeButton");
            Assert.True(LevelPlay.Until(() => LevelPlay.Phase(Level.Scenes.Scripts.Enums.LevelPhase.SelectBall)));
            Assert.False(TakeScreenOpen);
            Assert.Equal((3000 - 300, 1), (Game.Player.Coin, level.BallsLeft));

            Play.Start(server.BaseUrl, save);
            Assert.True(Game.Player.IsPaying);
        }

        [Fact]
        public void RewardedVideosDoubleTheDailyChestAndSkipALevel()
        {
            var save = Start();
            var shown = AdManager.ShownRewardVideos.Count;

            for (var i = 0; i < 3; i++)
            {
                LevelPlay.Enter(1);
                LevelPlay.LoseBall(5);
                Assert.True(LevelPlay.Until(() => LevelPlay.Open<BuyBallPanel.BuyTurnPanel>() != null));
                Play.Click("BuyTurnPanel/closeButton");
                Assert.True(LevelPlay.Until(() => LevelPlay.Open<Welvalin.EndLevelPanel.EndLevelPanel>() != null));
                Play.Click("exitButton");
                Assert.True(LevelPlay.Until(() => Play.OnMap(1)));
            }
            GameHost.RunCommand("tap 0 0");
            Assert.True(IsOpen<TooDifficultPopup>());
            Play.Click("skipButton/watchAndGetRewardButton");
            GameHost.Run(1f);
            Assert.Equal(HouseStatus.Opened, Game.MapManager.GetHouseById(1).Status);

            var coins = Game.Player.Coin;
            ClaimTheDailyChest(save);
            Play.Click("advButton/watchAndGetRewardButton");
            GameHost.Run(1f);
            Play.Click("takeButton");
            GameHost.Run(1f);
            Assert.Equal(coins + 2 * 100, Game.Player.Coin);
            Assert.Equal(shown + 2, AdManager.ShownRewardVideos.Count);
        }

        // Houses 2 and 3 won, two starts (the first one's consumable tutorial dialog holds the chest back), the Facebook offer closed: the daily chest's Claim.
        private static void ClaimTheDailyChest(string save)
        {
            Play.Won(2, 3);
            Restart(save);
            Restart(save);
            Play.Click("FacebookConnectModal/closeButton");
            Play.Click("claimChestButton");
        }

        [Fact]
        public void SettingsSwitchMusicAndSoundAndShowVersionLeaderboardAndAchievements()
        {
            var save = Start();
            Assert.True(Playing("event:/Music/Main"));

            Play.Click("SettingsButton/button");
            Assert.True(IsOpen<SettingsModal>());
            Assert.Contains("1.0.0 (1)", GameHost.Show());
            Play.Click("musicButton");
            Assert.False(MusicController.IsMusicOn());
            Assert.True(Playing("snapshot:/Music Off"));
            Play.Click("soundButton");
            Assert.False(MusicController.IsEffectsOn());
            Assert.True(Playing("snapshot:/All Off"));
            Play.Click("achievments");
            var log = Play.Log(() =>
            {
                Play.Click("leaderboard");
                Play.Click("achievments");
            });
            Assert.Contains(log, l => l.Contains("leaderboard shown"));
            Assert.Contains(log, l => l.Contains("achievements shown"));

            Restart(save);
            Assert.False(MusicController.IsMusicOn());
            Assert.False(MusicController.IsEffectsOn());
            Assert.True(Playing("snapshot:/All Off"));
        }

        [Fact]
        public void FacebookConnectsWithTheServerAndDisconnects()
        {
            using var server = Play.Server();
            var save = Play.NewDir();
            Play.Start(server.BaseUrl, save);
            Play.SkipDialogs();
            var connected = Play.Listen(MessageType.SocialNetworkConnected, m => m);

            Play.Click("SettingsButton/button");
            Play.Click("facebookButton");
            GameHost.Run(1f);
            var fb = Play.Read(save, "LocalData.json")["fb"]["user_id"].str;
            Assert.False(string.IsNullOrEmpty(fb));
            Assert.Equal(server.Users[0].SupportId, server.Accounts[fb]);
            Assert.Single(connected);
            Assert.Contains("Main/settings_fb_btn_disconnect", GameHost.Show());

            Play.Click("facebookButton");
            Assert.Equal("", Play.Read(save, "LocalData.json")["fb"]["user_id"].str);
            Assert.Contains("Main/settings_fb_btn_connect", GameHost.Show());
        }

        [Fact]
        public void PauseSchedulesTheNotificationsWhoseConditionsHold()
        {
            Start();
            GameHost.RunCommand("pause");
            Assert.Equal(new[] { "hour_24_1", "day_3", "day_7" }, Scheduled());

            GameHost.RunCommand("resume");
            Play.Won(1, 3);
            GameHost.RunCommand("pause");
            Assert.Equal(new[] { "hour_8_1", "hour_24_2", "day_3", "day_7" }, Scheduled());

            // No quiet hours and 12 hours between two: the one due in 8 hours moves to 12.
            Wiring.Set(LocalNotificationsManager.Instance, "_disableTimeTo", 0);
            Wiring.Set(LocalNotificationsManager.Instance, "_disableTimeFrom", 24);
            Wiring.Set(LocalNotificationsManager.Instance, "_minimumSecondsBetweenNotifications", 12 * 3600);
            GameHost.RunCommand("pause");
            Assert.Equal(new[] { 12.0, 24, 72, 168 }, NotificationManager.Scheduled.Select(n => System.Math.Round(n.Delay.TotalHours)));
        }

        private static string[] Scheduled() => NotificationManager.Scheduled.Select(n => n.Message.Replace("LocalNotifications/", "")).ToArray();

        [Fact]
        public void RateBoxAsksAfterTheFirstChestAndTheFirstBossWinUntilRated()
        {
            var save = Start();
            var shown = RateBox.Instance.ShownCount;

            Play.Click("ChestIcon/button");
            Play.Click("ChestPopup/advButton/watchAndGetRewardButton");
            Play.Click("takeButton");
            GameHost.Run(3f);
            Assert.Equal(shown + 1, RateBox.Instance.ShownCount);
            Assert.Null(RateBox.Instance.DefaultTextSettings.RejectButtonTitle);

            LevelPlay.WinHouse1();
            Assert.True(LevelPlay.Until(() => RateBox.Instance.ShownCount == shown + 2));
            Assert.NotNull(RateBox.Instance.DefaultTextSettings.RejectButtonTitle);
            RateBox.Instance.Rate();
            Assert.True(Game.Player.IsRatedApp);

            ClaimTheDailyChest(save);
            Play.Click("takeButton");
            GameHost.Run(3f);
            Assert.False(Game.MapManager.DailyChest.IsNeverOpened());
            Assert.Equal(shown + 2, RateBox.Instance.ShownCount);
        }

        [Fact]
        public void SharePanelsShareAnAchievementAndANewWorld()
        {
            Start();

            var achievement = new RepairAchievment(new AchievmentId("r_restore_1", new Dictionary<PublisherType, string>()), InteractionObjectAlias.ElixirFarmEpisode1);
            Play.Send(new AchievmentCompleteMessage(achievement));
            Assert.True(IsOpen<CompletedAcievementPanel>());
            Assert.Contains(Play.Log(() => Play.Click("shareButton")), l => l.Contains("EXTRA_TEXT, Main/native_sharing_message_new_ach_no_link"));
            Play.Click("closeButton");

            Play.Send(new PortalCompletedMessage(1));
            Assert.True(IsOpen<NewWorldPanel>());
            Assert.Contains(Play.Log(() => Play.Click("shareButton")), l => l.Contains("EXTRA_TEXT, Main/native_sharing_message_new_world_no_link"));
        }

        [Fact]
        public void EscapeOnTheMapAsksToExitCancelStaysOkQuits()
        {
            Start();

            GameHost.RunCommand("key Escape");
            Assert.True(IsOpen<ExitModal>());
            Play.Click("cancelButton");
            Assert.False(IsOpen<ExitModal>());

            GameHost.RunCommand("key Escape");
            Play.Click("okButton");
            Assert.True(UnityEngine.StandIn.Engine.QuitRequested);
        }

        [Fact]
        public void DebugPanelOpensOnALongPressOnlyWithTheDebugSettingAndItsCheatsChangeTheGame()
        {
            var save = Start();
            Assert.Contains("nothing to take it", GameHost.RunCommand("hold DebugInfoEnabler 1.5"));
            Assert.Empty(UnityEngine.StandIn.Engine.GuiTexts);

            Restart(save, true);
            GameHost.RunCommand("hold DebugInfoEnabler 1.5");
            Assert.Equal(new[] { "[Log]", "[Cheat]" }, UnityEngine.StandIn.Engine.GuiTexts);
            Debug.Log("a line of the log");
            Play.Click("Log");
            Assert.Contains("a line of the log", UnityEngine.StandIn.Engine.GuiTexts);
            Play.Click("Cheat");
            Play.Click("Add resources");
            Assert.Equal(999999, Game.Player.Coin);
            Play.Click("Reset game progress");

            Restart(save, true);
            Assert.Equal(0, Game.Player.Coin);
        }

        [Fact]
        public void AFirstWinsRewardIsDoubledByVideoAndSharedAndTheMusicFollows()
        {
            Start();
            LevelPlay.Enter(1);
            Assert.True(Playing("event:/Music/Arcanoid"));
            LevelPlay.Launch();
            LevelPlay.DrawPaddle();
            Assert.True(LevelPlay.Until(() => LevelPlay.Open<Welvalin.EndLevelPanel.EndLevelPanel>() != null));
            var coins = Game.Player.GetNextReward().Rewards.Single(r => r.ResourceType == ResourceType.Coin).Value;

            Play.Click("advButton/watchAndGetRewardButton");
            GameHost.Run(1f);
            Assert.Equal(2 * coins, Game.Player.GetNextReward().Rewards.Single(r => r.ResourceType == ResourceType.Coin).Value);
            Assert.Contains(Play.Log(() => Play.Click("nativeShareButton")), l => l.Contains("EXTRA_TEXT, Main/native_sharing_message_win_no_link"));

            Play.Click("takeRewardButton");
            Assert.True(LevelPlay.Until(() => Play.OnMap(1) && Game.Player.Coin == 2 * coins));
            Assert.True(Playing("event:/Music/Main"));
            Assert.False(Playing("event:/Music/Arcanoid"));
        }

        #endregion

        #region Rules

        [Fact]
        public void AVideoPlacementKeepsItsLimitAndCooldown()
        {
            Start();
            var ads = Game.AdvertisingManager;
            var settings = Game.MapManager.SettingsController.MarketingSettings;
            settings.EpisodeAdvSettings.Single(s => s.EpisodeAdvPlacement == EpisodeAdvPlacement.Quest).Cooldown = 5;
            settings.EpisodeAdvSettings.Single(s => s.EpisodeAdvPlacement == EpisodeAdvPlacement.Marketplace).IsEnabled = false;
            ads.ReinitMarketingSettings(settings);
            void Watch(EpisodeAdvPlacement placement)
            {
                ads.ShowVideoOnEpisode(new AdvCallbacks(), placement);
                GameHost.Run(1f);
            }

            for (var i = 0; i < 5; i++)
            {
                Assert.False(ads.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.AdvChest));
                Watch(EpisodeAdvPlacement.AdvChest);
            }
            Assert.True(ads.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.AdvChest));
            Assert.InRange(ads.GetTimeToNextFreeAdvOnEpisode(EpisodeAdvPlacement.AdvChest), 86390, 86400);

            Watch(EpisodeAdvPlacement.Quest);
            Assert.True(ads.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.Quest));
            Assert.InRange(ads.GetTimeToNextFreeAdvOnEpisode(EpisodeAdvPlacement.Quest), 290, 300);

            Assert.False(ads.IsPlacementEnabledOnEpisode(EpisodeAdvPlacement.Marketplace));

            ads.ReinitMarketingSettings(settings);
            Assert.True(ads.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.AdvChest));

            settings.LevelAdvSettings = null;
            ads.ReinitMarketingSettings(settings);
            Assert.True(ads.CanViewVideoAdvOnLevel(AdvTypeOnLevel.ExtraStep));
        }

        [Fact]
        public void InterstitialsComeAfterALevelsRewardAndOnResumeButNeverForAPayingPlayer()
        {
            Start();
            var settings = Game.MapManager.SettingsController.MarketingSettings;
            foreach (var interstitial in settings.InterstitialAdvSettings)
            {
                interstitial.AvailableFromLevel = 0;
            }
            Game.AdvertisingManager.ReinitMarketingSettings(settings);
            Play.Won(1);
            List<string> Asked() => Play.Log(() =>
            {
                Play.Send(new RewardTakenFromLevelComplete());
                GameHost.RunCommand("pause");
                GameHost.RunCommand("resume");
            }).Where(l => l.StartsWith("Interstitial adv")).ToList();

            Assert.Equal(2, Asked().Count);
            Game.Player.MarkUserAsPaying();
            Assert.Empty(Asked());
        }

        [Fact]
        public void TheFacebookRewardIsGrantedOnce()
        {
            Start();
            Play.Won(1, 2);
            Play.Send(new OpenEpisodeMessage(1));
            Play.SkipDialogs();
            GameHost.Run(1f);
            Assert.True(IsOpen<FacebookConnectModal>());
            Play.Click("connectButton");
            GameHost.Run(1f);
            var coins = Game.Player.Coin;
            Play.Click("questsButton");
            Play.Click("take");
            GameHost.Run(2f);
            Assert.Equal(coins + 200, Game.Player.Coin);

            Play.Click("SettingsButton/button");
            Play.Click("facebookButton");
            Play.Click("facebookButton");
            Play.Click("closeButton");
            Play.Click("questsButton");
            Assert.Contains("nothing to take it", Play.Click("take"));
            Assert.Equal(coins + 200, Game.Player.Coin);
        }

        #endregion
    }
}
