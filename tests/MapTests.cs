using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Host;
using Welvalin.Map.CookingSlots.Singletones;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Map.InteractionObjects.Models.Portal;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Xunit;
using Object = UnityEngine.Object;
using PanelsManager = Shared.Scripts.Panels.PanelsManager;
using PopUpPanelType = Shared.Enums.PopUpPanelType;

namespace Welvalin.Tests
{
    // Issue 4, the map: each job from the host's map scenes with its commands, then the rules the jobs rest on.
    // The level runs in another scene: its result reaches the map as the level sends it (LevelCompleteMessage / LevelLostMessage).
    public class MapTests
    {
        private const InteractionObjectConsumable Consumable1 = (InteractionObjectConsumable)1;
        private string _save;

        #region Jobs

        [Fact]
        public void AnOpenHouseOffersItsLevelAndPlaySpendsTheEnergyAndLoadsIt()
        {
            Begin();

            Run("tap 0 0");
            var modal = Panel(ModalPanelType.StartLevelModal);
            Assert.True(modal.IsOpened);
            Assert.Contains("6", Texts(modal));
            Run("click playTabButton");
            Assert.Equal(24, Game.Player.GetEnergyCount());
            Assert.True(Game.SceneManager.IsInArcanoid);
            Assert.Equal(1, Game.SceneManager.CurrentLevelId);
        }

        [Fact]
        public void AClosedHouseTellsWhyAndTooManyLossesOfferToSkipTheLevel()
        {
            Begin();

            Run("tap 10 0");
            var popup = PanelsManager.Instance.GetPanel(PopUpPanelType.DummyPanel);
            Assert.True(popup.isActiveAndEnabled);
            Assert.Contains("Main/popup_closed_house", Texts(popup));

            Play.Send(new LevelLostMessage(1), new LevelLostMessage(1), new LevelLostMessage(1));
            Run("tap 0 0");
            Assert.Equal(3, Game.MapManager.GetHouseById(1).TimesLost);
            Assert.True(Panel(ModalPanelType.TooDifficultPopup).IsOpened);
            Assert.False(Panel(ModalPanelType.StartLevelModal).IsOpened);
        }

        [Fact]
        public void AWonLevelIsRecordedTheNextHouseOpensAndItsRewardFliesIn()
        {
            Begin();
            Play.Send(new InteractiveObjectEnabledWithConsumableMessage(new[] { 1 }, Consumable1, InteractionObjectAlias.ElixirFarmEpisode1));
            var coins = Game.Player.Coin;

            Win(1, 250, new RewardToTake { LevelId = 1, Rewards = new[] { new Reward { ResourceType = ResourceType.Coin, Value = 20 } } });
            var house = Game.MapManager.GetHouseById(1);
            Assert.Equal((HouseStatus.Opened, 250, 2, 1, 1), (house.Status, house.Points, Stars(house), house.TimesCompleted, house.Level));
            Assert.Equal(HouseStatus.Current, Game.MapManager.GetHouseById(2).Status);
            Assert.Equal(1, Game.Player.GetRepairConsumableCount(Consumable1));
            Assert.Equal(250, Game.Player.TotalScore);
            Assert.Equal(coins + 20, Game.Player.Coin);
            Assert.Equal(0, Game.MapManager.SaveController.SessionLastWinHouseId);
            Assert.Equal(250, (int)Read("Map.json")["HousesSaveData"][0]["Points"]);
        }

        [Fact]
        public void AHouseReplayedUntilItsRewardsRunLowIsUpgradedFromStartLevelModalForItsPrice()
        {
            Begin(1, 1, 1);
            Run("tap 0 0");
            Assert.DoesNotContain(Buttons(), b => b.EndsWith("upgradeButton"));
            Win(1, 300);
            var house = Game.MapManager.GetHouseById(1);

            Run("tap 0 0", "click upgradeButton", "click confirmUpdateButton");
            Assert.True(Panel(ModalPanelType.NotEnoughResources).IsOpened);
            Settle();
            var coins = Game.Player.Coin;
            Game.Player.AddResources(ResourceType.Coin, 100);
            Game.Player.AddResources(ResourceType.Elixir, 50);
            Run("tap 0 0", "click upgradeButton", "click confirmUpdateButton");

            Assert.Equal((2, coins, 0), (house.Level, Game.Player.Coin, Game.Player.Elixir));
            Assert.Equal(40, house.GetLevelResources().Coin);
        }

        [Fact]
        public void AnObjectIsBuiltFromItsIconAndTheHousesItBlockedOpen()
        {
            Begin(1, 2, 3, 4, 5);
            Game.Player.AddResources(ResourceType.Coin, 400);
            Game.Player.AddResources(ResourceType.Elixir, 150);
            var coins = Game.Player.Coin;
            var built = Play.Listen(MessageType.InteractiveObjectBuilded, m => m);
            Assert.Equal(HouseStatus.Blocked, Game.MapManager.GetHouseById(6).Status);

            Run("tap 20 23", "click buildButton");

            Assert.Equal(InteractionObjectStatus.Working, Game.MapManager.GetInteractionObjectByAlias(InteractionObjectAlias.EpisodeBlockerEpisode1).Status);
            Assert.Equal(coins - 300, Game.Player.Coin);
            Assert.Equal(50, Game.Player.Elixir);
            Assert.Equal(1, built.Count);
            Assert.Equal(HouseStatus.Current, Game.MapManager.GetHouseById(6).Status);
        }

        [Fact]
        public void WithoutTheConsumableTheFindButtonPlaysTheHouseThatHoldsItEvenWhenEnergyMustBeBoughtFirst()
        {
            Begin(1);
            Play.Send(new InteractiveObjectEnabledWithConsumableMessage(new[] { 2, 3 }, Consumable1, InteractionObjectAlias.ElixirFarmEpisode1));
            Game.Player.AddResources(ResourceType.Coin, 1100);
            Game.Player.AddResources(ResourceType.Wood, 20);
            Game.Player.DecreaseEnergyCount(28);

            Run("tap 0 23");
            var modal = Panel(ModalPanelType.InteractionObjects_RepaireModalPanel);
            Assert.True(modal.IsOpened);
            Assert.DoesNotContain(Buttons(modal), b => b.EndsWith("buildButton"));
            Run("click findButton/button");
            Assert.True(Panel(ModalPanelType.NoEnergy).IsOpened);
            Run("click buyEnergyWithCoins/buyButton", "wait 2");

            Assert.True(Game.SceneManager.IsInArcanoid);
            Assert.Equal(2, Game.SceneManager.CurrentLevelId);
            Assert.Equal(30 - Game.MapManager.GetHouseById(2).GetEnergyCost(), Game.Player.GetEnergyCount());
        }

        [Fact]
        public void AWorkingFarmFillsUpWhileTheGameIsClosedAndItsIconCollects()
        {
            Begin(1);
            Game.Player.AddRepairConsumable(Consumable1, 2);
            Game.Player.AddResources(ResourceType.Coin, 100);
            Game.Player.AddResources(ResourceType.Wood, 20);
            Run("tap 0 23", "click buildButton", "pause");

            Later(3600, "Map.json", "InteractionObjectsSaveData", "Farms", "0", "LastFarmTime");
            Assert.Contains("object ElixirFarmEpisode1: Working, 10 Elixir ready", GameHost.Show());
            var changes = new List<(ResourceType, int)>();
            Game.Player.OnResourceCountChanged += (type, delta) => changes.Add((type, delta));
            Run("tap 0 23");

            var farm = (FarmObject)Game.MapManager.GetInteractionObjectByAlias(InteractionObjectAlias.ElixirFarmEpisode1);
            Assert.Equal(10, Game.Player.Elixir);
            Assert.Equal(new[] { (ResourceType.Elixir, 10) }, changes);
            Assert.Equal(10, farm.FarmedCount);
            Assert.Equal(0, farm.GetGeneratedResourcesCount());
        }

        [Fact]
        public void TheMarketplaceExchangesOverTimeIsCollectedFromItsIconAndUpgrades()
        {
            Begin(1, 2, 3, 4);
            Build(InteractionObjectAlias.MarketPlaceEpisode1);
            Game.Player.AddResources(ResourceType.Elixir, 20);

            Run("tap 10 20", "click confirmButton");
            Assert.Equal(MarketPlaceExchangeStatus.Exchanging, Game.MapManager.MarketExchangePositionManager.GetStatus());
            Assert.Equal(0, Game.Player.Elixir);
            Run("pause");
            Later(300, "Map.json", "MarketExchangePositionManagerSaveData", "ExchangeStartedTime");
            var finished = Play.Listen(MessageType.MarketplaceExchangeFinished, m => m);
            var coins = Game.Player.Coin;
            Run("tap 10 23");

            Assert.Equal(coins + 50, Game.Player.Coin);
            Assert.Equal(MarketPlaceExchangeStatus.None, Game.MapManager.MarketExchangePositionManager.GetStatus());
            Assert.Single(finished);

            Game.Player.AddResources(ResourceType.Coin, 500);
            Game.Player.AddResources(ResourceType.Wood, 50);
            Run("tap 10 20", "click upgradeTabButton", "click confirmUpdateButton");
            Assert.Equal(1, ((MarketPlaceObject)Game.MapManager.GetInteractionObjectByAlias(InteractionObjectAlias.MarketPlaceEpisode1)).Level);
        }

        [Fact]
        public void TooFewResourcesLeadToTheShop()
        {
            Begin(1, 2, 3, 4);
            Run("tap 10 23", "click shopItem/shopButton");
            Assert.True(Panel(ModalPanelType.ShopPanel).IsOpened);
            Settle();

            Build(InteractionObjectAlias.MarketPlaceEpisode1);
            Run("tap 10 20", "click upgradeTabButton", "click confirmUpdateButton");
            var modal = Panel(ModalPanelType.NotEnoughResources);
            Assert.True(modal.IsOpened);
            Assert.Equal(new[] { "500", "50" }, Texts(modal));
            Run("click NotEnoughResourcesModal/buyButton");

            Assert.True(Panel(ModalPanelType.ShopPanel).IsOpened);
        }

        // The server's shop settings with a single pack: the shop opens at its top.
        [Fact]
        public void AShopOfOnePackOpensAtItsTop()
        {
            using var server = Play.Server();
            server.AddPackage("c_object_Shop", "[{\"id\": 1, \"name\": \"Shop/pack1_name\", \"apple_id\": \"pack1\", \"apple_product_id_suffix\": \".pack1\", \"price\": 0.99, \"chest_type\": \"Small\", " +
                "\"allContentVariations\": [[{\"type\": \"Resource\", \"count\": 500, \"category\": \"Coin\"}]]}]");
            Play.Start(server.BaseUrl, Play.NewDir());
            foreach (var id in new[] { 1, 2, 3, 4 })
            {
                Win(id, 300);
            }
            Settle();

            Run("tap 10 23", "click shopItem/shopButton");
            var shop = Panel(ModalPanelType.ShopPanel);
            Assert.True(shop.IsOpened);
            Assert.Equal(1f, Wiring.Get<UnityEngine.UI.ScrollRect>(shop, "_scrollRect").verticalNormalizedPosition);
        }

        [Fact]
        public void TheAdvChestPaysAfterAVideoAndTheDailyChestOnTheFirstEpisodeOpeningOfTheDay()
        {
            Begin(1, 2);
            var coins = Game.Player.Coin;
            Run("click ChestIcon/button", "click ChestPopup/advButton/watchAndGetRewardButton", "click takeButton", "wait 1");
            Assert.Equal(coins + 50, Game.Player.Coin);
            Assert.InRange(Game.MapManager.AdvChest.SecondsToChestReady(), 30 * 60 - 2, 30 * 60);
            var icon = Object.FindObjectOfType<ChestIcon>();
            Assert.Matches(@"^(30:00|29:\d\d)$", Texts(icon).Single());
            Game.MapManager.AdvChest.MakeReadyToOpen(); // its half hour has passed (as the debug panel's chest timer reset does)
            Run("wait 1");
            Assert.Equal("Main/icon_free_resources", Texts(icon).Single());
            Assert.True(icon.transform.Find("readyStateParticles").gameObject.activeSelf);

            Win(3, 300);
            var reward = Game.MapManager.DailyChest.GetRewardItems();
            coins = Game.Player.Coin;
            Assert.True(Showing(ModalPanelType.ChestPopup));
            Run("click claimChestButton", "click takeButton", "wait 1");

            Assert.Equal(coins + reward.Where(r => r.Resource == ResourceType.Coin).Sum(r => r.Count), Game.Player.Coin);
            Assert.Equal(reward, Game.MapManager.DailyChest.GetRewardItems());
            Assert.False(Game.MapManager.DailyChest.IsReadyToOpen());
        }

        [Fact]
        public void EnergyShowsRecoversPerCookingTimeAndIsBoughtWhenTooLowToPlay()
        {
            Begin(1);
            Game.Player.DecreaseEnergyCount(28);
            Run("wait 1");
            Assert.Contains("2/30", Texts(Object.FindObjectOfType<EnergyCounterView>()));
            Assert.Contains(Texts(Object.FindObjectOfType<EnergyRecoveryTimerView>()), t => t == "5:00" || t == "4:59");

            Game.Player.EnergySave.StartedAt -= 300;
            Run("wait 1");
            Assert.Equal(3, Game.Player.GetEnergyCount());
            Assert.Contains("3/30", Texts(Object.FindObjectOfType<EnergyCounterView>()));

            Game.Player.AddResources(ResourceType.Coin, 1000);
            Run("tap 10 0", "click playTabButton");
            Assert.True(Panel(ModalPanelType.NoEnergy).IsOpened);
            var price = Game.Player.SecondsToCoins(EnergyRecoveryManager.Instance.EnergyRecoverySlot.SecondsToFullStorage(3), 1);
            Assert.Equal(27 * 5, price);
            Run("click buyEnergyWithCoins/buyButton", "wait 2");

            Assert.Equal(30, Game.Player.GetEnergyCount());
            Assert.InRange(1000 - Game.Player.Coin, price - 1, price + 1);
            Assert.False(Panel(ModalPanelType.NoEnergy).IsOpened);
            Assert.True(Panel(ModalPanelType.StartLevelModal).IsOpened);
        }

        [Fact]
        public void AVideoGivesTheMissingEnergyAndTheSlotIsSpedUpForCoins()
        {
            Begin(1);
            Game.Player.DecreaseEnergyCount(27);

            Run("tap 10 0", "click playTabButton", "click NoEnergyToStartModal/advButton/watchAndGetRewardButton", "wait 2");
            Assert.Equal(Game.MapManager.GetHouseById(2).GetEnergyCost(), Game.Player.GetEnergyCount());
            Assert.False(Panel(ModalPanelType.NoEnergy).IsOpened);

            Game.Player.AddResources(ResourceType.Coin, 1000);
            Run("click EnergySlot/speedUpButton");
            Assert.Equal(30, Game.Player.GetEnergyCount());
            Assert.True(Game.Player.Coin < 1000);
        }

        [Fact]
        public void OnceTheObeliskWorksFireBallsAreSoldForCoinsOrAVideo()
        {
            Begin(1, 2, 3, 4, 5);
            Build(InteractionObjectAlias.EpisodeBlockerEpisode1);
            Win(6, 300);
            Win(7, 300);
            Build(InteractionObjectAlias.LevelBlocker1Episode2);
            Win(8, 300);
            Win(9, 300);
            Build(InteractionObjectAlias.ObeliskEpisode2);
            Game.Player.AddResources(ResourceType.Coin, 1100);
            LevelPlay.Enter(10);

            Run("click FireBallView/button", "click BuyFireBuffModal/advButton/watchAndGetRewardButton");
            Assert.Equal(1, Game.Player.GetBallCount(Balls.Enums.BallCategory.Fire));

            LevelPlay.Launch();
            Run("click FireBallView/button", "click pack2/buyButton");
            Assert.Equal(3, Game.Player.GetBallCount(Balls.Enums.BallCategory.Fire));
            Assert.Equal(850, Game.Player.Coin);
        }

        [Fact]
        public void ThePortalOpensTheWorldsAndBlockersKeepClosedPartsClosed()
        {
            Begin(1, 2, 3, 4, 5);
            Assert.False(Object.FindObjectOfType<PortalModel>().IsWorking());
            Assert.DoesNotContain(Buttons(), b => b.EndsWith("WorldsButton/button"));
            Run("click Episode2Pin/button", "wait 3");
            Assert.True(Play.OnMap(1));
            Game.SceneManager.LoadEpisode(2);
            Run("wait 3");
            Settle();
            Run("tap 0 0");
            Assert.Contains("Main/popup_start_blocked_by", Texts(PanelsManager.Instance.GetPanel(PopUpPanelType.DummyPanel)));
            Assert.Equal(HouseStatus.Blocked, Game.MapManager.GetHouseById(6).Status);

            Game.SceneManager.LoadEpisode(1);
            Run("wait 3");
            Settle();
            var completed = Play.Listen(MessageType.PortalCompleted, m => m);
            Game.Player.AddResources(ResourceType.Coin, 300);
            Game.Player.AddResources(ResourceType.Elixir, 100);
            Run("tap 20 23", "click buildButton", "wait 1");

            Assert.Equal(2, Object.FindObjectOfType<PortalModel>().State);
            Assert.Single(completed);
            Run("click NewWorldPanel/closeButton", "click WorldsButton/button");
            var worlds = Panel(ModalPanelType.Worlds);
            Assert.True(worlds.IsOpened);
            Assert.Equal(new[] { "Episode1", "Episode2" }, Buttons(worlds).Select(b => b.Split('/')[^2]).Where(n => n.StartsWith("Episode")));
            Run("click Episode2/button", "wait 3");
            Assert.True(Play.OnMap(2));
            Assert.Equal(HouseStatus.Current, Game.MapManager.GetHouseById(6).Status);
        }

        #endregion

        #region Rules

        [Theory]
        [InlineData(150, 1, 1f, 0.5f, 0f)]
        [InlineData(900, 3, 1f, 1f, 1f)]
        public void StarsFillByPointsBetweenTheLevelsThresholds(int points, int stars, float first, float second, float third)
        {
            Begin();
            Play.Send(new LevelCompleteMessage(1, points));
            var house = Game.MapManager.GetHouseById(1);

            Assert.Equal(new[] { first, second, third }, house.StarFillAmount());
            Assert.Equal(stars, Stars(house));
            Assert.Equal(HouseStatus.Opened, house.Status);
        }

        [Fact]
        public void HouseStatusFollowsThePreviousHouseAndItsBlocker()
        {
            Begin(1, 2, 3, 4);
            var map = Game.MapManager;
            Assert.Equal((HouseStatus.Opened, HouseStatus.Current, HouseStatus.Closed), (map.GetHouseById(4).Status, map.GetHouseById(5).Status, map.GetHouseById(6).Status));

            Play.Send(new LevelCompleteMessage(5, 100));
            Assert.Equal(HouseStatus.Blocked, map.GetHouseById(6).Status);
            Assert.False(map.IsPlayable(2));

            Build(InteractionObjectAlias.EpisodeBlockerEpisode1);
            Assert.Equal((HouseStatus.Current, HouseStatus.Closed), (map.GetHouseById(6).Status, map.GetHouseById(7).Status));
            Assert.True(map.IsPlayable(2));
        }

        [Theory]
        [InlineData(10, 3 * 300 + 10, 13)]
        [InlineData(10, 100 * 300, 30)]
        public void EnergyRecoveredWhileTheGameWasClosedStopsAtTheMaximum(int energy, int secondsAgo, int expected)
        {
            Begin(1);
            Game.Player.DecreaseEnergyCount(30 - energy);
            Game.Player.EnergySave.StartedAt = Game.CurrentUnixTimestamp();
            Run("pause");

            Later(secondsAgo, "Player.json", "Energy", "StartedAt");

            Assert.Equal(expected, Game.Player.GetEnergyCount());
            var slot = EnergyRecoveryManager.Instance.EnergyRecoverySlot;
            Assert.Equal(expected < 30, slot.IsCooking());
            Assert.InRange(slot.SecondsToFinishCooking(), 0, expected < 30 ? 300 - (secondsAgo % 300) : 0);
        }

        [Fact]
        public void EnergyRecoveryKeepsToTheSaveLoadedWhenTheGameReloads()
        {
            Begin(1);
            Game.Player.DecreaseEnergyCount(10);
            Run("wait 1", "pause");

            SplashScreen.SplashScreen.Instance.ReloadGame();
            Run("wait 10");
            Settle();
            Game.Player.EnergySave.StartedAt -= 300;
            Run("wait 1");

            Assert.Equal(21, Game.Player.GetEnergyCount());
            Assert.InRange(EnergyRecoveryManager.Instance.EnergyRecoverySlot.SecondsToFinishCooking(), 295, 300);
        }

        [Theory]
        [InlineData(240, 0, 2)]
        [InlineData(3600, 0, 10)]
        [InlineData(3600, 45, 5)]
        public void AFarmMakesItsRatePerHourUpToItsCapacityAndItsTotal(int secondsAgo, int farmed, int expected)
        {
            Begin();
            var farm = (FarmObject)Game.MapManager.GetInteractionObjectByAlias(InteractionObjectAlias.ElixirFarmEpisode1);
            farm.FarmedCount = farmed;
            farm.LastFarmTime = Game.CurrentUnixTimestamp() - secondsAgo;

            Assert.Equal(expected, farm.GetGeneratedResourcesCount());
            Assert.Equal(30, farm.GetPerHour());
        }

        [Theory]
        [InlineData(299, MarketPlaceExchangeStatus.Exchanging)]
        [InlineData(300, MarketPlaceExchangeStatus.Finished)]
        public void AnExchangeFinishesAfterItsPositionsTime(int secondsAgo, MarketPlaceExchangeStatus status)
        {
            Begin(1, 2, 3, 4);
            Build(InteractionObjectAlias.MarketPlaceEpisode1);
            Game.Player.AddResources(ResourceType.Elixir, 20);
            var exchange = Game.MapManager.MarketExchangePositionManager;

            exchange.StartExchange("e1_elixir_coin_0");
            exchange.ExchangeStartedTime -= secondsAgo;

            Assert.Equal(status, exchange.GetStatus());
            Assert.InRange(exchange.GetExchangeTimeLeft(), 298 - secondsAgo, 300 - secondsAgo);
        }

        [Fact]
        public void AOneTimePositionIsGoneOnceExchanged()
        {
            Begin(1, 2, 3, 4);
            Build(InteractionObjectAlias.MarketPlaceEpisode1);
            Game.Player.AddResources(ResourceType.Coin, 300);
            var exchange = Game.MapManager.MarketExchangePositionManager;

            exchange.StartExchange("e1_coin_crystal_0");
            exchange.ExchangeStartedTime -= 900;
            exchange.FinishExchange();

            Assert.Equal(1, Game.Player.Crystal);
            Assert.Null(exchange.GetPositionByName("e1_coin_crystal_0"));
            Assert.NotNull(exchange.GetPositionByName("e1_elixir_coin_0"));
        }

        // The blocker is built only after house 5 (its quest's level): both conditions then hold, as the portal job shows.
        [Theory]
        [InlineData(0, 0)]
        [InlineData(5, 1)]
        public void ThePortalCountsItsConditions(int housesWon, int state)
        {
            Begin(Enumerable.Range(1, housesWon).ToArray());
            var portal = Object.FindObjectOfType<PortalModel>();

            Assert.Equal((state, false), (portal.State, portal.IsWorking()));
        }

        [Fact]
        public void TheAdvChestRewardGrowsPastItsMilestone()
        {
            Begin(1, 2, 3, 4, 5);
            Build(InteractionObjectAlias.EpisodeBlockerEpisode1);
            Assert.Equal(new[] { (ResourceType.Coin, 50) }, Game.MapManager.AdvChest.GetRewardItems().Select(r => (r.Resource, r.Count)));

            Win(6, 300);

            Assert.Equal(new[] { (ResourceType.Coin, 100), (ResourceType.Crystal, 1) }, Game.MapManager.AdvChest.GetRewardItems().Select(r => (r.Resource, r.Count)));
        }

        #endregion

        #region Helpers

        // A new player on the map of episode 1, the given houses won (the first win also ends the tutorial, so the game saves).
        private void Begin(params int[] won)
        {
            _save = Play.Offline();
            foreach (var id in won)
            {
                Win(id, 300);
            }
            Settle();
        }

        // The house's level is played and won: its scene loads, it sends its result (and queues its reward), back to the map.
        private static void Win(int id, int points, RewardToTake reward = null)
        {
            Game.SceneManager.LoadLevel(id);
            Run("wait 3");
            Play.Send(new LevelCompleteMessage(id, points));
            if (reward != null)
            {
                Game.Player.SetNextReward(reward);
            }
            Game.SceneManager.LoadEpisode(Game.MapManager.GetHouseById(id).Settings.EpisodeId);
            Run("wait 3", "wait 2");
        }

        // What other rounds' jobs put on the screen meanwhile (dialogs, offers, the daily chest) is read and closed.
        private static void Settle() => Showing(null);

        private static bool Showing(ModalPanelType? wanted)
        {
            for (var i = 0; i < 10; i++)
            {
                Play.SkipDialogs();
                var open = Object.FindObjectsOfType<ModalPanel>().FirstOrDefault(p => p.IsOpened);
                if (open == null || open.ModalPanelType == wanted)
                {
                    return open != null;
                }
                open.Close(false);
                GameHost.Run(1f);
            }
            return false;
        }

        // The object, enabled by its quest, is built from its icon through the repair modal (its price given first).
        private static void Build(InteractionObjectAlias alias)
        {
            Settle();
            Play.Build(alias);
        }

        // Time passes while the game is closed: the saved timestamp (by its JSON path) moves back, then the game starts again.
        private void Later(int seconds, string file, params string[] path)
        {
            var json = Read(file);
            JsonNode node = json;
            foreach (var key in path.Take(path.Length - 1))
            {
                node = int.TryParse(key, out var i) ? node[i] : node[key];
            }
            node[path.Last()] = (int)node[path.Last()] - seconds;
            File.WriteAllText(Path.Combine(_save, file), json.ToJsonString());
            Play.Ready(_save);
        }

        private JsonNode Read(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(_save, file)));

        private static void Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                GameHost.RunCommand(command);
                GameHost.Run(0.5f);
                Play.SkipDialogs();
            }
        }


        private static ModalPanel Panel(ModalPanelType type) => PanelsManager.Instance.GetPanel(type);

        private static int Stars(HouseModel house) => house.StarFillAmount().Count(f => f >= 1f);

        private static string[] Texts(Component root) => root.GetComponentsInChildren<TMP_Text>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)).ToArray();

        private static string[] Buttons(Component root = null) => (root == null ? Object.FindObjectsOfType<UnityEngine.UI.Button>() : root.GetComponentsInChildren<UnityEngine.UI.Button>())
            .Where(b => b.isActiveAndEnabled && b.interactable).Select(b => PathOf(b.transform)).ToArray();

        private static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        #endregion
    }
}
