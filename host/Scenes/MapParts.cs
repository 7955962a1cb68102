using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Welvalin.Balls.Enums;
using Welvalin.Map.CookingSlots.Controllers;
using Welvalin.Map.CookingSlots.Singletones;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Map.InteractionObjects.Models.Portal;
using Welvalin.Map.InteractionObjects.Models.Portal.Conditions;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.UI.Shop;
using Welvalin.UI.StartLevelPopUp;
using static Welvalin.Host.Wiring;

namespace Welvalin.Host.Scenes
{
    // The map's prefabs and scene parts beyond the skeleton: the modals' inner hierarchy, the HUD's energy slot and
    // chest icon, the icons' prefabs, the portal with its conditions and the episode pins.
    public static class MapParts
    {
        public static readonly Vector3 IconOffset = new Vector3(0f, 0f, 3f);
        private static readonly ResourceType[] Resources = { ResourceType.Coin, ResourceType.Elixir, ResourceType.Wood, ResourceType.Crystal };

        public static void Register()
        {
            Panels.Extra[typeof(RepairInteractionObjectModal)] = p =>
            {
                Set(p, "_priceItemPrefab", PriceItem());
                Set(p, "_buildButton", Button("buildButton", Node("build", p.transform).transform));
                Set(p, "_shopItem", ShopItem(p.transform, ((RepairInteractionObjectModal)p).GoToShop));
            };
            Panels.Extra[typeof(MarketPlaceObjectModal)] = p =>
            {
                Set(p, "_exchangeTabButton", TabButton("exchangeTabButton", p.transform));
                Set(p, "_upgradeTabButton", TabButton("upgradeTabButton", p.transform));
                var exchangeTab = Node("exchangeTab", p.transform);
                var scroll = Node("positions", exchangeTab.transform).AddComponent<ScrollRect>();
                Set(p, "_exchangeTab", exchangeTab);
                Set(p, "_exchangeTabScrollRect", scroll);
                Set(p, "_exchangeTabPositionsContainer", Node("container", scroll.transform));
                Set(p, "_exchangeTabNotAvailableText", Text("notAvailableText", exchangeTab.transform, false));
                Set(p, "_exchangeTabPositionTemplate", Template<MarketPlacePositionItem>("ExchangePosition").gameObject);
                Set(p, "_advButtonTemplate", Template<AdvButton>("VideoPosition").gameObject);
                var upgradeTab = Node("upgradeTab", p.transform, null, false);
                Set(p, "_upgradeTab", upgradeTab);
                Set(p, "_upgradeTabPriceContainer", Node("price", upgradeTab.transform).transform);
                Set(p, "_upgradeTabPriceItemTemplate", PriceItem());
                Set(p, "_confirmUpdateButton", Button("confirmUpdateButton", upgradeTab.transform));
                Set(p, "_upgradeTabDescriptionText", Text("descriptionText", upgradeTab.transform));
                Set(p, "_upgradeTabNotAvailableText", Text("notAvailableText", upgradeTab.transform, false));
            };
            Panels.Extra[typeof(NewStartLevelPopup)] = p => Set(p, "_upgradeTabPriceItemTemplate", PriceItem());
            Panels.Extra[typeof(NotEnoughResourcesModal)] = p => Set(p, "_items", Resources.Select(r =>
                Add<NotEnoughResourcesItem>(Node(r.ToString(), p.transform, null, false), i => Set(i, "_resourceType", r))).ToArray());
            Panels.Extra[typeof(NoEnergyToStartModal)] = p =>
            {
                var container = Node("buyEnergyWithCoins", p.transform).transform;
                Set(p, "_buyEnergyWithCoinsContainer", container);
                Set(p, "_buyEnergyWithCoins", Button("buyButton", container));
                Set(p, "_priceWithCoin", Text("price", container));
                Set(p, "_energyCountWithCoin", Text("energyCount", container));
                Set(p, "_shopItem", ShopItem(p.transform, ((NoEnergyToStartModal)p).GoToShop));
            };
            Panels.Extra[typeof(BuyFireBuffModal)] = p =>
            {
                var packs = Game.MapManager.SettingsController.InteractionObjectSettings.ObeliskObjects
                    .First(o => o.Alias == InteractionObjectAlias.ObeliskEpisode2).BuyData
                    .Select((d, i) => Node("pack" + (i + 1), p.transform).transform).ToArray();
                Set(p, "_buyBallsWithCoinsContainer", packs);
                Set(p, "_buyBallsWithCoins", packs.Select(c => Button("buyButton", c)).ToArray());
                Set(p, "_priceWithCoin", packs.Select(c => Text("price", c)).ToArray());
                Set(p, "_shopItem", packs.Select(c => ShopItem(c, ((BuyFireBuffModal)p).GoToShop)).ToArray());
            };
        }

        // The GUI's energy slot (its speed-up button wired in the editor) and the adv chest's icon.
        public static void Hud(Transform canvas)
        {
            Make<EnergyRecoverySlotView>("EnergySlot", canvas, v => Button("speedUpButton", v.transform, v.SpeedUpCallback));
            Make<ChestIcon>("ChestIcon", canvas);
        }

        // The exchange icon: its collect button sits in the "finished" view, the idle view fades in by its CanvasGroup.
        public static MarketPlaceExchangeTimeIcon ExchangeTimeIcon() => Make<MarketPlaceExchangeTimeIcon>("MarketPlaceExchangeTimeIcon", null, icon =>
        {
            var finished = Node("exchangeFinished", icon.transform, null, false);
            Set(icon, "_exchangeFinished", finished);
            Set(icon, "_exchangeFinishedButton", Button("collectButton", finished.transform));
            var exchanging = Node("exchangingInProgress", icon.transform, null, false);
            Set(icon, "_exchangingInProgress", exchanging);
            Set(icon, "_exchangeInProgressTimer", Text("timer", exchanging.transform));
            var idle = Node("idle", icon.transform, null, false);
            idle.AddComponent<CanvasGroup>();
            Set(icon, "_idle", idle);
        });

        // The portal to the next world: the episode's last house won and its episode blocker built; beside it the pin of that world.
        public static void Portal(int episode, int lastHouseId, Vector3 position)
        {
            var go = Node("Portal", null, position);
            var levelCompleted = Engine.Prefab(() => ScriptableObject.CreateInstance<LevelCompletedCondition>());
            levelCompleted.LevelId = lastHouseId;
            var blockerWorking = Engine.Prefab(() => ScriptableObject.CreateInstance<InteractoinBuildingWorkingCondition>());
            blockerWorking.ObjectAlias = (InteractionObjectAlias)Enum.Parse(typeof(InteractionObjectAlias), "EpisodeBlockerEpisode" + episode);
            var portal = Add<PortalModel>(go, m => m.StateItems = new[]
            {
                new PortalStateItem { Id = 1, ConditionType = PortalStateConditionType.LevelCompleted, Condition = levelCompleted },
                new PortalStateItem { Id = 2, ConditionType = PortalStateConditionType.InteractionBuildingWorking, Condition = blockerWorking }
            });
            Add<PortalController>(go, c => Set(c, "_portalModel", portal));
            var pin = Node("Episode" + (episode + 1) + "Pin", go.transform);
            Add<EpisodeController>(pin, c =>
            {
                Set(c, "_id", episode + 1);
                Button("button", pin.transform, c.OnPinClick);
            });
        }

        #region show

        // A tap on an icon over the map (the world-space canvas) presses its button: the UI takes the touch before LeanTouch.
        public static Button IconAt(float x, float z) => GameHost.ActiveButtons().FirstOrDefault(b =>
            b.GetComponentInParent<Canvas>()?.gameObject.tag == "EpisodeWorldSpaceCanvas" &&
            Mathf.Abs(b.transform.position.x - x) < 1f && Mathf.Abs(b.transform.position.z - z) < 1f);

        public static string Icon(InteractionObjectBaseController controller)
        {
            var p = controller.IconAnchor.position;
            return IconAt(p.x, p.z) == null ? "" : $", icon {p.x} {p.z}";
        }

        public static string House(HouseModel house) => house == null ? "" :
            $", points {house.Points}, stars {house.StarFillAmount().Count(f => f >= 1f)}, won {house.TimesCompleted}, lost {house.TimesLost}, energy cost {house.GetEnergyCost()}" +
            (house.Consumable == InteractionObjectConsumable.None ? "" : $", holds consumable {(int)house.Consumable}");

        public static string Object(InteractionBaseObject model)
        {
            switch (model)
            {
                case FarmObject farm when farm.IsWorking():
                    var data = farm.GetSettings();
                    return $", {farm.GetGeneratedResourcesCount()} {data.ResourceType} ready (holds {data.Capacity}, farmed {farm.FarmedCount}/{data.MaxResourcesCount})";
                case MarketPlaceObject market:
                    var exchange = Game.MapManager.MarketExchangePositionManager;
                    return $", level {market.Level}" + (market.IsWorking() && exchange.IsExchanging()
                        ? $", exchange {exchange.CurrentExchangePositionName} {exchange.GetStatus()} ({Math.Max(0, exchange.GetExchangeTimeLeft())} s left)" : "");
                default:
                    return "";
            }
        }

        // Energy, fire balls, consumables, score, the chests' timers and the portal.
        public static string Status()
        {
            var map = Game.MapManager;
            var player = Game.Player;
            if (map == null || player == null)
            {
                return "";
            }
            var text = new StringBuilder();
            var slot = EnergyRecoveryManager.Instance == null ? null : EnergyRecoveryManager.Instance.EnergyRecoverySlot;
            text.AppendLine($"energy {player.GetEnergyCount()}/{map.SettingsController.EnergyRecoverySettings.MaxAmount}" +
                            (slot != null && slot.IsCooking() ? $" (+1 in {slot.SecondsToFinishCooking()} s)" : "") +
                            $", fire balls {player.GetBallCount(BallCategory.Fire)}, consumables [{string.Join(" ", player.RepairConsumables.Select(c => (int)c.Key + "x" + c.Value))}], score {player.TotalScore}");
            text.AppendLine($"chests: adv {Chest(map.AdvChest)}, daily {Chest(map.DailyChest)}");
            var portal = UnityEngine.Object.FindObjectOfType<PortalModel>();
            if (portal != null)
            {
                text.AppendLine($"portal: {portal.State}/{portal.StateItems.Length}{(portal.IsWorking() ? ", working" : "")}");
            }
            return text.ToString();
        }

        private static string Chest(BaseChestObject chest) =>
            !chest.IsAvalilable() ? "closed" : chest.IsReadyToOpen() ? "ready" : "in " + BaseChestObject.FormatChestTimer(chest.SecondsToChestReady());

        #endregion

        // A modal's pack offer: its buy button, and beside it the button to the shop (the modal's GoToShop).
        private static ShopItem ShopItem(Transform parent, UnityAction goToShop) => Make<ShopItem>("shopItem", parent, i =>
        {
            Set(i, "_buyButton", Button("buyButton", i.transform, i.OnBuyButtonClick));
            Button("shopButton", i.transform, goToShop);
        });

        private static GameObject PriceItem() => Template<InteractionObjectPriceItem>("PriceItem").gameObject;

        private static Button TabButton(string name, Transform parent)
        {
            var button = Button(name, parent);
            button.gameObject.AddComponent<Image>();
            return button;
        }
    }
}
