using System.Linq;
using System.Text;
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Welvalin.App.DebugInfo;
using Welvalin.App.Notifications.Local;
using Welvalin.App.Notifications.Local.Enums;
using Welvalin.FlyingResources;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.UI;
using Welvalin.UI.Facebook;
using Welvalin.UI.GetShopItemPanel;
using Welvalin.UI.Settings;
using Welvalin.UI.Shop;
using Welvalin.UI.Shop.Enums;
using static Welvalin.Host.Wiring;

namespace Welvalin.Host.Scenes
{
    // The app's scene parts: the shop's pack prefab, the reward slots, the chest-opening screen, the settings screen's
    // audio and Facebook controls, the notifications' editor list, the debug panel.
    public static class AppWiring
    {
        public static readonly ChestType[] Chests = { ChestType.Daily, ChestType.Small, ChestType.Medium, ChestType.Big };

        public static void Register()
        {
            Panels.Extra[typeof(ShopPanel)] = p => Set(p, "_prefab", ShopItemPrefab());
            Panels.Extra[typeof(ChestPopup)] = p => Set(p, "_resourcesRewardTemplates", Rewards(p.transform));
            Panels.Extra[typeof(SettingsModal)] = p =>
            {
                Make<AudioSettingsController>("audio", p.transform, a =>
                {
                    Set(a, "_musicToggleButton", AudioButton("musicButton", a.transform));
                    Set(a, "_effectsToggleButton", AudioButton("soundButton", a.transform));
                });
                Make<FacebookSettingsController>("facebook", p.transform, f => Set(f, "_button", Button("facebookButton", f.transform)));
            };
        }

        // "Start": the debug panel with its log and cheat tabs (it stays only when the debug setting is on).
        public static void Start()
        {
            Make<DebugPanel>("DebugPanel", null, p =>
            {
                Set(p, "_loggerPrefab", Engine.Prefab(() => Make<LogPanel>("LogPanel").gameObject));
                Set(p, "_cheatPanelPrefab", Engine.Prefab(() => Make<CheatPanel>("CheatPanel").gameObject));
            });
        }

        // "EpisodeGui": the chest-opening screen, the debug panel's long-press corner.
        public static void Gui(Transform canvas)
        {
            Make<TakeShopItemPanel>("TakeShopItemPanel", canvas, p =>
            {
                var root = Node("root", p.transform, null, false);
                Set(p, "_root", root);
                var opening = root.AddComponent<DOTweenAnimation>();
                opening.duration = 0.5f;
                UnityEventTools.AddPersistentListener(opening.onComplete, p.OnOpened);
                Set(p, "_chests", Chests.Select(type =>
                {
                    var chest = Node("chest" + type, root.transform, null, false);
                    return new ShopChestItem
                    {
                        ChestType = type, GameObject = chest, Animator = chest.AddComponent<Animator>(),
                        SoundEvent = "event:/Music/Chest_" + type
                    };
                }).ToArray());
                Set(p, "_takeButton", Button("takeButton", root.transform, false));
                Set(p, "_advButton", Make<AdvButtonSimple>("advButton", root.transform));
                Set(p, "_caption", Text("caption", root.transform));
                Set(p, "_resourcesRewardTemplates", Rewards(root.transform));
            });
            Make<DebugInfoEnabler>("DebugInfoEnabler", canvas);
        }

        // The level's UI: the chest-opening screen (a pack bought in the level opens there) with its flying icons, the long-press corner.
        public static void Level(Transform canvas)
        {
            Make<FlyingResourcesManager>("FlyingResourcesManager", canvas);
            Gui(canvas);
        }

        // The notifications as the scene's editor list holds them: after how long, the text, the conditions.
        public static void Notifications(LocalNotificationsManager manager) => Set(manager, "_notificationItems", new[]
        {
            Notification(4 * 3600, "hour_4_1", (LocalNotificationCondition.ResourceBuildingsWorking, true)),
            Notification(8 * 3600, "hour_8_1", (LocalNotificationCondition.ChestAvailable, true)),
            Notification(24 * 3600, "hour_24_1", (LocalNotificationCondition.Level1Completed, false)),
            Notification(24 * 3600, "hour_24_2", (LocalNotificationCondition.Level1Completed, true)),
            Notification(3 * 24 * 3600, "day_3"),
            Notification(7 * 24 * 3600, "day_7")
        });

        // What the screen shows beyond the panels: the sounds that play, the debug panel's buttons and labels.
        public static string Show()
        {
            var text = new StringBuilder();
            var playing = RuntimeManager.Events.Where(e => e.getPlaybackState(out var state) == FMOD.RESULT.OK && state == PLAYBACK_STATE.PLAYING).Select(e => e.Path);
            if (playing.Any())
            {
                text.AppendLine("sound: " + string.Join(", ", playing));
            }
            if (Engine.GuiTexts.Count > 0)
            {
                text.AppendLine("debug panel: " + string.Join(" ", Engine.GuiTexts));
            }
            return text.ToString();
        }

        private static ShopItem ShopItemPrefab() => Engine.Prefab(() => Add<ShopItem>(new GameObject("ShopItem", typeof(RectTransform)), i =>
        {
            var small = Node("smallView", i.transform);
            var large = Node("largeView", i.transform, null, false);
            Set(i, "_smallView", small);
            Set(i, "_largeView", large);
            Button("expandButton", small.transform, i.OnExpand);
            Button("collapseButton", large.transform, i.OnColaps);
            Set(i, "_buyButton", Button("buyButton", i.transform, i.OnBuyButtonClick));
            Set(i, "_spellContentItems", Enumerable.Range(1, 6).Select(n => Make<ShopItemContent>("content" + n, large.transform)).ToArray());
        }));

        // The reward slots: one layout of 3 and one of 6.
        private static ResourcesRewardTemplates Rewards(Transform parent) => Make<ResourcesRewardTemplates>("rewards", parent, r =>
            Set(r, "_templates", new[] { 3, 6 }.Select(n =>
            {
                var root = Node("slots" + n, r.transform);
                var slots = Enumerable.Range(1, n).Select(k => Make<ShopItemContent>("slot" + k, root.transform)).ToArray();
                return new ResourcesRewardTemplates.Template { Root = root, Slots = slots };
            }).ToArray()));

        private static AudioButtonView AudioButton(string name, Transform parent) =>
            Make<AudioButtonView>(name, parent, v => Set(v, "_button", v.gameObject.AddComponent<Button>()));

        private static NotificationItem Notification(int seconds, string text, params (LocalNotificationCondition Type, bool Value)[] conditions)
        {
            var item = new NotificationItem();
            Set(item, "_startInterval", seconds);
            Set(item, "_bodyLocalizationKey", "LocalNotifications/" + text);
            Set(item, "_conditionItems", conditions.Select(c =>
            {
                var condition = new ConditionItem();
                Set(condition, "_type", c.Type);
                Set(condition, "_value", c.Value);
                return condition;
            }).ToArray());
            return item;
        }
    }
}
