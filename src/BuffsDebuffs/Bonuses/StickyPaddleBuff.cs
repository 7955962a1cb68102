using Welvalin.Enums;
using I2.Loc;
using Welvalin.Arkanoid;
using Welvalin.Level.Balls.Scripts;
using UnityEngine;
using Welvalin.Shared.Utils;
using Welvalin.Level.Scenes.Scripts.ClickHandlers;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Dynamic;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Level.Building.PoolSystem.InstanceGranter;
using Welvalin.Bricks;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Shared.Scripts.Model.Config;
using Welvalin.Shared.ServiceManagers;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class StickyPaddleBuff : BaseBonus
	{
		public override BonusMode BonusMode => BonusMode.StickyPaddle;
	}
}
