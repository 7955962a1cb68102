using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Xunit;

namespace Welvalin.Tests
{
    // Issue 2: the message bus and the player's save, through the game's own classes.
    public class BusAndSaveTests
    {
        [Fact]
        public void MessagesGoByPriorityInUpdateDelayedAndOnlyToListeners()
        {
            Engine.Reset();
            var bus = new GameObject("MessagingSystem").AddComponent<MessagingSystem>();
            var heard = new List<string>();
            bus.AddListener(MessageType.LevelUnlock, m => { heard.Add("low"); return false; }, ListenerPriority.LowLevel);
            bus.AddListener(MessageType.LevelUnlock, m => { heard.Add("high"); return ((LevelUnlockMessage)m).LevelId == 3; }, ListenerPriority.HighLevel);
            bus.AddListener(MessageType.LevelUnlock, m => { heard.Add("middle"); return false; });

            Assert.False(bus.EnqueueMessage(new LevelCompleteMessage(1, 10)));
            Assert.True(bus.EnqueueMessage(new LevelUnlockMessage(1)));
            Assert.Empty(heard);
            Engine.Step();
            Assert.Equal(new[] { "high", "middle", "low" }, heard);

            heard.Clear();
            bus.EnqueueMessage(new LevelUnlockMessage(2), 1f);
            Engine.RunSeconds(0.9f);
            Assert.Empty(heard);
            Engine.RunSeconds(0.2f);
            Assert.Equal(3, heard.Count);

            heard.Clear();
            bus.EnqueueMessage(new LevelUnlockMessage(3));
            Engine.Step();
            Assert.Equal(new[] { "high" }, heard);

            heard.Clear();
            for (var i = 0; i < 20; i++)
            {
                bus.EnqueueMessage(new LevelUnlockMessage(4));
            }
            Engine.Step();
            Assert.Equal(60, heard.Count);
        }

        [Fact]
        public void PlayerSaveSurvivesTheJsonRoundTrip()
        {
            Play.Offline();
            Game.Player.AddResources(ResourceType.Coin, 123);
            Game.Player.IncreaseSpell(SpellCategory.Wall, 2);

            var json = Game.SaveManager.PlayerSaveController.PlayerData.ToJson();
            var back = json.GetPlayerData();

            Assert.Equal(json.ToString(), back.ToJson().ToString());
            Assert.Equal(123, back.Resources.Single(r => r.Category == ResourceType.Coin).Count);
            Assert.Equal(Game.Player.GetSpellCount(SpellCategory.Wall), back.Spells.Single(s => s.Category == SpellCategory.Wall).Count);
        }
    }
}
