using System;
using System.Linq;
using UnityEngine;
using Welvalin.App;
using Welvalin.Balls.Enums;
using Welvalin.App.Achievments;
using Welvalin.App.Cheats;
using Welvalin.App.LeaderBoard;
using Welvalin.App.NativeSharing;
using Welvalin.App.Notifications.Local;
using Welvalin.App.Server.Managers;
using Welvalin.Dialogs;
using Welvalin.Enums;
using Welvalin.EventSystem;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Music;
using Welvalin.Quests.Behaviour;
using Welvalin.Quests.LongTimeQuests;
using Welvalin.Quests.SmallTimeQuests;
using Welvalin.Services;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.SplashScreen;
using Welvalin.Tutorial;
using Welvalin.UI;
using static Welvalin.Host.Wiring;

namespace Welvalin.Host.Scenes
{
    // "Start": the build's first scene. It holds StartScene and the managers that live on through DontDestroyOnLoad.
    public static class StartSceneBuilder
    {
        public const string Name = "Start";

        public static void Register() => Scene(Name, Build);

        private static void Build()
        {
            Persistent<MessagingSystem>();
            Persistent<DevToDevController>();
            Persistent<RequestsManager>(r => Set(r, "_disableServerRequests", GameHost.DisableServerRequests));
            Persistent<SplashScreen.SplashScreen>(s =>
            {
                Set(s, "_animator", Clips(s.gameObject, SplashController));
                Set(s, "_splashScreenSprites", new[]
                {
                    new SplashScreenSprite { PublisherType = Game.Config.PublisherType, LocalizedSprites = new LocalizedSplashScreenSprite[0], DefaultSprite = new Sprite() }
                });
            });
            Persistent<MusicController>();
            Persistent<FacebookService>();
            Persistent<QuestController>(q =>
            {
                Set(q, "_maxQuestCount", 5);
                Set(q, "_refreshTimeInMinutes", 1440);
            });
            Persistent<DialogsController>(d => Set(d, "_dialogBehaviour", QuestsWiring.Dialog()));
            Persistent<TutorialController>(QuestsWiring.Tutorial);
            Persistent<AchievmentsManager>();
            Persistent<LeaderBoardManager>();
            Persistent<NativeSharingManager>();
            Persistent<LocalNotificationsManager>(AppWiring.Notifications);
            Persistent<CheatManager>();
            Persistent<SpriteManager>(Sprites);
            Make<TouchInputSwitcher>("TouchInputSwitcher");

            var canvas = Canvas("Canvas").transform;
            StartModal<NewVersionModal>(canvas, "button");
            StartModal<NewPlayerSaveModal>(canvas, "buttonLoad", "buttonCancel");

            AppWiring.Start();
            Make<Welvalin.StartScene.StartScene>("StartScene");
        }

        // One blank sprite per key of the SpriteManager's editor lists: resources, quest icons, reward icons, spells, chests (small and big), houses (episode, level).
        private static void Sprites(SpriteManager manager)
        {
            object Row(Type type, string key, object value) => Data(type, (key, value), ("Sprite", new Sprite()));
            string[] Names(params Type[] enums) => enums.SelectMany(Enum.GetNames).ToArray();
            Table(manager, "_resourceTypeSprites", Enum.GetValues(typeof(ResourceType)).Cast<object>(), (type, resource) => Row(type, "ResourceType", resource));
            Table(manager, "_questSprites", Names(typeof(SmallTimeQuestCategory), typeof(BonusMode), typeof(LongTimeQuestCategory), typeof(InteractionObjectConsumable)),
                (type, name) => Row(type, "SpriteName", name));
            Table(manager, "_namedSprites", new[] { "Coins" }.Concat(Names(typeof(ResourceType), typeof(BallCategory), typeof(SpellCategory))), (type, name) => Row(type, "Name", name));
            Table(manager, "_spellSprites", Enum.GetValues(typeof(SpellCategory)).Cast<object>(), (type, spell) => Row(type, "SpellCategory", spell));
            Table(manager, "_chestSprites", AppWiring.Chests, (type, chest) => Data(type, ("Type", chest), ("SmallSprite", new Sprite()), ("BigSprite", new Sprite())));
            Table(manager, "_houseSprites", Enumerable.Range(1, MapSceneBuilder.Episodes).SelectMany(episode => Enumerable.Range(0, 3).Select(level => (episode, level))),
                (type, house) => Data(type, ("EpisodeId", house.episode), ("HouseLevel", house.level), ("Sprite", new Sprite())));
        }

        // A modal of the start scene: its buttons sit in its hidden panel.
        private static void StartModal<T>(Transform canvas, params string[] buttons) where T : MonoBehaviour
        {
            var modal = Node(typeof(T).Name, canvas);
            var panel = Node("panel", modal.transform, null, false).transform;
            var component = modal.AddComponent<T>();
            Set(component, "_panel", panel);
            foreach (var button in buttons)
            {
                Set(component, "_" + button, Button(button, panel));
            }
            Fill(component, panel);
        }
    }
}
