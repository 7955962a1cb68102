using System;
using System.Collections.Generic;
using System.IO;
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
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Dialogs;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.EventSystem.Messages.LevelMessages;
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
using Welvalin.UI.Shop.Enums;
using Welvalin.UI.StartLevelPopUp;
using Xunit;
using Object = UnityEngine.Object;

namespace Welvalin.Tests
{
    // Issue 8: shop, ads, settings, Facebook, notifications, rate app, sharing, exit and popups, debug panel.
    public class AppTests
    {
        private static List<EventInstance> _earlierSounds = new List<EventInstance>();

        private static void StartOffline(string save, bool debugInfo = false)
        {
            _earlierSounds = RuntimeManager.Events.ToList();
            SystemInfo.deviceUniqueIdentifier = "device-1";
            GameHost.Start(null, save, Play.NoServer, true, 10f, debugInfo);
            ClickThroughDialogs();
        }

        private static void Restart(string save, bool debugInfo = false)
        {
            GameHost.RunCommand("pause");
            StartOffline(save, debugInfo);
        }

        private static void ClickThroughDialogs()
        {
            for (var i = 0; i < 20 && Object.FindObjectOfType<DialogBehaviour>() != null; i++)
            {
                GameHost.RunCommand("click Dialog");
            }
        }

        private static void Send(IMessage message)
        {
            MessagingSystem.Instance.EnqueueMessage(message);
            GameHost.Run(1f);
        }

        private static string Click(string name) => GameHost.RunCommand("click " + name);

        private static bool IsOpen<T>() where T : PanelBase => Object.FindObjectsOfType<T>().Any(p => p.PanelState == PanelState.Opening || p.PanelState == PanelState.Opened);

        private static bool TakeScreenOpen => Object.FindObjectOfType<TakeShopItemPanel>().transform.Find("root").gameObject.activeSelf;

        // A sound of this run (the FMOD stand-in keeps the events of earlier runs in this process) that plays.
        private static bool Playing(string path) =>
            RuntimeManager.Events.Except(_earlierSounds).Any(e => e.Path == path && e.getPlaybackState(out var s) == FMOD.RESULT.OK && s == PLAYBACK_STATE.PLAYING);

        // The game's log while `act` runs.
        private static List<string> Log(Action act)
        {
            var lines = new List<string>();
            Application.LogCallback log = (text, stack, type) => lines.Add(text);
            Application.logMessageReceived += log;
            try
            {
                act();
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            return lines;
        }

        #region Jobs

        [Fact]
        public void ShopListsThePacksAndSellsOneOnlyWhenTheStorePays()
        {
            using var server = Play.Server();
            var save = Play.NewDir();
            Play.Start(server.BaseUrl, save);
            Send(new LevelCompleteMessage(1, 250));
            ClickThroughDialogs();
            var coins = Game.Player.Coin;

            ShopPanel.Show(null, ChestType.Medium);
            GameHost.Run(1f);
            var shop = GameHost.Show();
            Assert.True(IsOpen<ShopPanel>());
            Assert.All(new[] { "Shop/pack1_name", "Shop/pack2_name", "Shop/pack3_name" }, pack => Assert.Contains(pack, shop));
            Assert.Contains("3000 | 2000 | 2000 | 20 | 3 | Shop/pack2_name", shop);

            Assert.Contains(Log(() => Click("buyButton#2")), l => l.Contains("pack2: PaymentDeclined"));
            Assert.Equal(coins, Game.Player.Coin);
            Assert.False(Game.Player.IsPaying);

            var bombs = Game.Player.GetSpellCount(SpellCategory.Bombing);
            StandInStore.PayNextPurchase();
            Click("buyButton#2");
            GameHost.Run(1f);
            Assert.False(IsOpen<ShopPanel>());
            Assert.True(TakeScreenOpen);
            Assert.Equal(coins + 3000, Game.Player.Coin);
            Assert.Equal(bombs + 3, Game.Player.GetSpellCount(SpellCategory.Bombing));
            Click("takeButton");
            GameHost.Run(3f);
            Assert.False(TakeScreenOpen);

            Play.Start(server.BaseUrl, save);
            Assert.Equal(coins + 3000, Game.Player.Coin);
            Assert.True(Game.Player.IsPaying);
        }

        [Fact]
        public void RewardedVideosOpenTheAdvChestDoubleTheDailyChestAndSkipALevel()
        {
            StartOffline(Play.NewDir());
            var shown = AdManager.ShownRewardVideos.Count;

            Click("ChestIcon/button");
            Assert.True(IsOpen<ChestPopup>());
            Click("watchAndGetRewardButton");
            GameHost.Run(1f);
            Assert.True(TakeScreenOpen);
            Assert.Equal(0, Game.Player.Coin);
            Click("takeButton");
            GameHost.Run(1f);
            Assert.Equal(50, Game.Player.Coin);

            Game.MapManager.DailyChest.OpenInterfaceForReward(false);
            GameHost.Run(1f);
            Click("advButton/watchAndGetRewardButton");
            GameHost.Run(1f);
            Click("takeButton");
            GameHost.Run(1f);
            Assert.Equal(50 + 2 * 50, Game.Player.Coin);

            for (var i = 0; i < 3; i++)
            {
                Send(new LevelLostMessage(1));
            }
            GameHost.RunCommand("tap 0 0");
            Assert.True(IsOpen<TooDifficultPopup>());
            Click("skipButton/watchAndGetRewardButton");
            GameHost.Run(1f);
            Assert.Equal(HouseStatus.Opened, Game.MapManager.GetHouseById(1).Status);
            Assert.Equal(shown + 3, AdManager.ShownRewardVideos.Count);
        }

        [Fact]
        public void SettingsSwitchMusicAndSoundAndShowVersionLeaderboardAndAchievements()
        {
            var save = Play.NewDir();
            StartOffline(save);
            Assert.True(Playing("event:/Music/Main"));

            Click("SettingsButton/button");
            Assert.True(IsOpen<SettingsModal>());
            Assert.Contains("1.0.0 (1)", GameHost.Show());
            Click("musicButton");
            Assert.False(MusicController.IsMusicOn());
            Assert.True(Playing("snapshot:/Music Off"));
            Click("soundButton");
            Assert.False(MusicController.IsEffectsOn());
            Assert.True(Playing("snapshot:/All Off"));
            Click("achievments");
            var log = Log(() =>
            {
                Click("leaderboard");
                Click("achievments");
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
            ClickThroughDialogs();
            var connected = 0;
            MessagingSystem.Instance.AddListener(MessageType.SocialNetworkConnected, m => ++connected < 0);

            Click("SettingsButton/button");
            Click("facebookButton");
            GameHost.Run(1f);
            var fb = Play.Read(save, "LocalData.json")["fb"]["user_id"].str;
            Assert.False(string.IsNullOrEmpty(fb));
            Assert.Equal(server.Users[0].SupportId, server.Accounts[fb]);
            Assert.Equal(1, connected);
            Assert.Contains("Main/settings_fb_btn_disconnect", GameHost.Show());

            Click("facebookButton");
            Assert.Equal("", Play.Read(save, "LocalData.json")["fb"]["user_id"].str);
            Assert.Contains("Main/settings_fb_btn_connect", GameHost.Show());
        }

        [Fact]
        public void PauseSchedulesTheNotificationsWhoseConditionsHold()
        {
            StartOffline(Play.NewDir());
            GameHost.RunCommand("pause");
            Assert.Equal(new[] { "hour_24_1", "day_3", "day_7" }, Scheduled());

            GameHost.RunCommand("resume");
            Send(new LevelCompleteMessage(1, 250));
            Send(new LevelCompleteMessage(3, 250));
            GameHost.RunCommand("pause");
            Assert.Equal(new[] { "hour_8_1", "hour_24_2", "day_3", "day_7" }, Scheduled());
        }

        private static string[] Scheduled() => NotificationManager.Scheduled.Select(n => n.Message.Replace("LocalNotifications/", "")).ToArray();

        [Fact]
        public void RateBoxAsksAfterTheFirstChestAndTheFirstBossWinUntilRated()
        {
            var save = Play.NewDir();
            StartOffline(save);
            var shown = RateBox.Instance.ShownCount;

            Send(new ChestOpenedMessage(ChestBonusType.Adv, true));
            Assert.Equal(shown + 1, RateBox.Instance.ShownCount);
            Assert.Null(RateBox.Instance.DefaultTextSettings.RejectButtonTitle);
            Send(new ChestOpenedMessage(ChestBonusType.Adv, false));
            Send(new ChestOpenedMessage(ChestBonusType.Daily, true));
            Assert.Equal(shown + 1, RateBox.Instance.ShownCount);

            Send(new DialogCompleteMessage(3));
            Assert.Equal(shown + 2, RateBox.Instance.ShownCount);
            Assert.NotNull(RateBox.Instance.DefaultTextSettings.RejectButtonTitle);
            RateBox.Instance.Rate();
            Assert.True(Game.Player.IsRatedApp);

            Restart(save);
            Send(new DialogCompleteMessage(3));
            Send(new ChestOpenedMessage(ChestBonusType.Adv, true));
            Assert.Equal(shown + 2, RateBox.Instance.ShownCount);
        }

        [Fact]
        public void SharePanelsShareAnAchievementAndANewWorld()
        {
            StartOffline(Play.NewDir());

            var achievement = new RepairAchievment(new AchievmentId("r_restore_1", new Dictionary<PublisherType, string>()), InteractionObjectAlias.ElixirFarmEpisode1);
            Send(new AchievmentCompleteMessage(achievement));
            Assert.True(IsOpen<CompletedAcievementPanel>());
            Assert.Contains(Log(() => Click("shareButton")), l => l.Contains("EXTRA_TEXT, Main/native_sharing_message_new_ach_no_link"));
            Click("closeButton");

            Send(new PortalCompletedMessage(1));
            Assert.True(IsOpen<NewWorldPanel>());
            Assert.Contains(Log(() => Click("shareButton")), l => l.Contains("EXTRA_TEXT, Main/native_sharing_message_new_world_no_link"));
        }

        [Fact]
        public void EscapeOnTheMapAsksToExitAndAClosedHouseShowsItsPopup()
        {
            StartOffline(Play.NewDir());

            GameHost.RunCommand("key Escape");
            Assert.True(IsOpen<ExitModal>());
            Click("cancelButton");
            Assert.False(IsOpen<ExitModal>());

            GameHost.RunCommand("tap 10 0");
            Assert.True(Object.FindObjectOfType<DummyPopUpPanel>().gameObject.activeInHierarchy);

            GameHost.RunCommand("key Escape");
            Click("okButton");
            Assert.True(UnityEngine.StandIn.Engine.QuitRequested);
        }

        [Fact]
        public void DebugPanelOpensOnALongPressOnlyWithTheDebugSettingAndItsCheatsChangeTheGame()
        {
            var save = Play.NewDir();
            StartOffline(save);
            Assert.Contains("nothing to take it", GameHost.RunCommand("hold DebugInfoEnabler 1.5"));
            Assert.Empty(UnityEngine.StandIn.Engine.GuiTexts);

            Restart(save, true);
            GameHost.RunCommand("hold DebugInfoEnabler 1.5");
            Assert.Equal(new[] { "[Log]", "[Cheat]" }, UnityEngine.StandIn.Engine.GuiTexts);
            Debug.Log("a line of the log");
            Click("Log");
            Assert.Contains("a line of the log", UnityEngine.StandIn.Engine.GuiTexts);
            Click("Cheat");
            Click("Add resources");
            Assert.Equal(999999, Game.Player.Coin);
            Click("Reset game progress");

            Restart(save, true);
            Assert.Equal(0, Game.Player.Coin);
        }

        [Fact]
        public void AFirstWinsRewardIsDoubledByVideoAndSharedAndTheMusicFollows()
        {
            StartOffline(Play.NewDir());
            LevelPlay.Enter(1);
            Assert.True(Playing("event:/Music/Arcanoid"));
            LevelPlay.Launch();
            LevelPlay.DrawPaddle();
            Assert.True(LevelPlay.Until(() => LevelPlay.Open<Welvalin.EndLevelPanel.EndLevelPanel>() != null));
            var coins = Game.Player.GetNextReward().Rewards.Single(r => r.ResourceType == ResourceType.Coin).Value;

            Click("advButton/watchAndGetRewardButton");
            GameHost.Run(1f);
            Assert.Equal(2 * coins, Game.Player.GetNextReward().Rewards.Single(r => r.ResourceType == ResourceType.Coin).Value);
            Assert.Contains(Log(() => Click("nativeShareButton")), l => l.Contains("EXTRA_TEXT, Main/native_sharing_message_win_no_link"));

            Click("takeRewardButton");
            Assert.True(LevelPlay.Until(() => Play.OnMap(1) && Game.Player.Coin == 2 * coins));
            Assert.True(Playing("event:/Music/Main"));
            Assert.False(Playing("event:/Music/Arcanoid"));
        }

        #endregion

        #region Rules

        [Fact]
        public void AVideoPlacementKeepsItsLimitAndCooldown()
        {
            StartOffline(Play.NewDir());
            var ads = Game.AdvertisingManager;
            ads.ReinitMarketingSettings(new MarketingSettings
            {
                EpisodeAdvSettings = new[]
                {
                    new EpisodeAdvSettings { EpisodeAdvPlacement = EpisodeAdvPlacement.AdvChest, IsEnabled = true, AvailableCount = 2, RefreshPeriod = 60 },
                    new EpisodeAdvSettings { EpisodeAdvPlacement = EpisodeAdvPlacement.Quest, IsEnabled = true, AvailableCount = 5, RefreshPeriod = 60, Cooldown = 5 },
                    new EpisodeAdvSettings { EpisodeAdvPlacement = EpisodeAdvPlacement.Marketplace }
                }
            });
            void Watch(EpisodeAdvPlacement placement)
            {
                ads.ShowVideoOnEpisode(new AdvCallbacks(), placement);
                GameHost.Run(1f);
            }

            Watch(EpisodeAdvPlacement.AdvChest);
            Assert.False(ads.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.AdvChest));
            Watch(EpisodeAdvPlacement.AdvChest);
            Assert.True(ads.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.AdvChest));
            Assert.InRange(ads.GetTimeToNextFreeAdvOnEpisode(EpisodeAdvPlacement.AdvChest), 3590, 3600);

            Watch(EpisodeAdvPlacement.Quest);
            Assert.True(ads.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.Quest));
            Assert.InRange(ads.GetTimeToNextFreeAdvOnEpisode(EpisodeAdvPlacement.Quest), 290, 300);

            Assert.False(ads.IsPlacementEnabledOnEpisode(EpisodeAdvPlacement.Marketplace));

            ads.ReinitMarketingSettings(new MarketingSettings
            {
                EpisodeAdvSettings = new[] { new EpisodeAdvSettings { EpisodeAdvPlacement = EpisodeAdvPlacement.AdvChest, IsEnabled = true, AvailableCount = 2, RefreshPeriod = 60 } }
            });
            Assert.True(ads.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.AdvChest));
        }

        [Fact]
        public void InterstitialsComeAfterALevelsRewardAndOnResumeButNeverForAPayingPlayer()
        {
            StartOffline(Play.NewDir());
            Game.AdvertisingManager.ReinitMarketingSettings(new MarketingSettings
            {
                InterstitialAdvSettings = new[]
                {
                    new InterstitialAdvSettings { InterstitialType = InterstitialType.LevelCompleted, IsEnabled = true, AvailableCount = 5 },
                    new InterstitialAdvSettings { InterstitialType = InterstitialType.GameWaked, IsEnabled = true, AvailableCount = 5 }
                }
            });
            Send(new LevelCompleteMessage(1, 250));
            List<string> Asked() => Log(() =>
            {
                Send(new RewardTakenFromLevelComplete());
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
            StartOffline(Play.NewDir());
            Send(new LevelCompleteMessage(1, 250));
            Send(new LevelCompleteMessage(2, 250));
            Send(new OpenEpisodeMessage(1));
            ClickThroughDialogs();
            GameHost.Run(1f);
            Assert.True(IsOpen<FacebookConnectModal>());
            Click("connectButton");
            GameHost.Run(1f);
            var coins = Game.Player.Coin;
            Click("questsButton");
            Click("take");
            GameHost.Run(2f);
            Assert.Equal(coins + 200, Game.Player.Coin);

            Click("SettingsButton/button");
            Click("facebookButton");
            Click("facebookButton");
            Click("closeButton");
            Click("questsButton");
            Assert.Contains("nothing to take it", Click("take"));
            Assert.Equal(coins + 200, Game.Player.Coin);
        }

        #endregion
    }
}
