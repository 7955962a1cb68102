using System;
using System.Linq;
using Lean.Touch;
using UnityEngine;
using UnityEngine.StandIn;
using Welvalin.FlyingResources;
using Welvalin.Map.CookingSlots.Singletones;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Map.InteractionObjects.UI.Worlds;
using Welvalin.Map.ScriptableObjects;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Map.Scripts.Views;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Panels.Rewards;
using Welvalin.UI;
using Welvalin.UI.Settings;
using static Welvalin.Host.Wiring;

namespace Welvalin.Host.Scenes
{
    // The map: "EpisodeGui" (the screen UI, loaded Single) plus "Episode1..3" (the world, loaded Additive).
    public static class MapSceneBuilder
    {
        public const string GuiScene = "EpisodeGui";
        public const int Episodes = 3;
        public const float Spacing = 10f;
        public const float ObjectsZ = 20f;

        public static void Register()
        {
            MapParts.Register();
            AppWiring.Register();
            Scene(GuiScene, BuildGui);
            for (var episode = 1; episode <= Episodes; episode++)
            {
                var id = episode;
                Scene("Episode" + id, () => BuildEpisode(id));
            }
        }

        private static void BuildGui()
        {
            var uiCamera = Node("UICamera");
            uiCamera.tag = "UICamera";
            uiCamera.AddComponent<Camera>();
            var canvas = Canvas("Canvas");
            Panels.Build(canvas, Panels.Modals, Panels.PopUps);
            Make<ResourceController>("ResourceController", canvas.transform);
            Make<WorldsButton>("WorldsButton", canvas.transform);
            MapParts.Hud(canvas.transform);
            QuestsWiring.QuestPanel(canvas.transform);
            Make<SettingsButton>("SettingsButton", canvas.transform);
            Make<FlyingResourcesManager>("FlyingResourcesManager", canvas.transform);
            AppWiring.Gui(canvas.transform);
            Make<QuestArrow>("QuestArrow", canvas.transform, a => Set(a, "_arrow", Node("arrow", a.transform, null, false)));
            Make<RewardsController>("RewardsController");
            Make<EnergyRecoveryManager>("EnergyRecoveryManager");
            Make<LeanTouch>("LeanTouch");
        }

        private static void BuildEpisode(int episode)
        {
            var camera = Node("MainCamera", null, new Vector3(0f, 50f, -20f));
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Add<ScrollableCamera>(camera);
            var worldCanvas = Canvas("WorldSpaceCanvas");
            worldCanvas.gameObject.tag = "EpisodeWorldSpaceCanvas";
            var canvas = Canvas("EpisodeCanvas");
            Make<EpisodeSceneController>("EpisodeSceneController", null, c =>
            {
                Set(c, "_episodeId", episode);
                Set(c, "_episodeConfig", EpisodeConfig());
                Set(c, "_worldSpaceCanvas", worldCanvas);
            });

            var settings = Game.MapManager.SettingsController;
            var houses = settings.HouseSettings.Where(h => h.EpisodeId == episode).ToArray();
            for (var i = 0; i < houses.Length; i++)
            {
                House(houses[i].Id, new Vector3(i * Spacing, 0f, 0f));
            }

            var objects = settings.InteractionObjectSettings;
            var inEpisode = new InteractionObjectBaseData[][]
                {
                    objects.Farms, objects.MarketPlaces, objects.EpisodeBlockers, objects.DecorationObjects, objects.ObeliskObjects, objects.LevelBlockerObjects
                }
                .SelectMany(list => list).Where(o => o.Alias.ToString().EndsWith("Episode" + episode)).ToArray();
            for (var i = 0; i < inEpisode.Length; i++)
            {
                InteractionObject(inEpisode[i], new Vector3(i * Spacing, 0f, ObjectsZ), canvas.transform);
            }
            if (episode < Episodes)
            {
                MapParts.Portal(episode, houses.Last().Id, new Vector3(inEpisode.Length * Spacing, 0f, ObjectsZ));
            }
        }

        private static void House(int id, Vector3 position)
        {
            var go = Node("House" + id, null, position);
            go.layer = MapLevelLayer;
            Box(go, new Vector3(4f, 4f, 4f));
            Add<LevelView>(go);
            Add<LevelController>(go, c => Set(c, "_id", id));
        }

        private static readonly Type[] Controllers =
        {
            typeof(FarmController), typeof(MarketPlaceController), typeof(LevelBlockerController),
            typeof(EpisodeBlockerController), typeof(DecorationObjectController), typeof(ObeliskController)
        };

        private static void InteractionObject(InteractionObjectBaseData data, Vector3 position, Transform canvas)
        {
            var go = Node(data.Alias.ToString(), null, position);
            Box(go, new Vector3(4f, 4f, 4f));
            var controller = (InteractionObjectBaseController)go.AddComponent(Controllers[(int)data.BuildingType]);
            Set(controller, "_alias", data.Alias);
            Set(controller, "_iconAnchor", Node("IconAnchor", go.transform, position + MapParts.IconOffset).transform);
            if (controller is MarketPlaceController)
            {
                Set(controller, "_marketPlaceObjectModal", Panels.Panel(typeof(MarketPlaceObjectModal), canvas));
            }
            Fill(controller);
        }

        private static EpisodeConfig EpisodeConfig() => Engine.Prefab(() =>
        {
            var config = ScriptableObject.CreateInstance<EpisodeConfig>();
            config.BrickLevelPrefabs = Enum.GetValues(typeof(HouseStatus)).Cast<HouseStatus>()
                .Select(s => new BrickLevelPrefab { Status = s, Prefab = new GameObject("Bricks" + s).transform }).ToArray();
            config.HouseLevelPrefabs = new[] { 1, 2 }.Select(l => new HouseLevelPrefab { Level = l, Prefab = new GameObject("HouseLevel" + l).transform }).ToArray();
            config.HouseAnimationPrefabs = Enum.GetValues(typeof(HouseAnimationType)).Cast<HouseAnimationType>()
                .Select(a => new HouseAnimations { HouseAnimationType = a, Prefab = new GameObject(a + "Animation").transform }).ToArray();
            config.RepairInfoIcon = Make<RepairInfoIcon>("RepairInfoIcon");
            config.GeneratedResourcesIcon = Make<GeneratedResourcesIcon>("GeneratedResourcesIcon");
            config.MarketPlaceExchangeTimeIcon = MapParts.ExchangeTimeIcon();
            config.LastPlayedLevelCursor = Make<LastPlayedLevelCursor>("LastPlayedLevelCursor");
            return config;
        });
    }
}
