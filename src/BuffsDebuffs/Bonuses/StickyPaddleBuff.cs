/*
 * StickyPaddle buff that only supplies its mode; that mode is absent from the ball list in Bonus,
 * so catching it triggers no ball catch effect.
 */
using Welvalin.Enums;
using I2.Loc;
using Welvalin.Arkanoid;
using Welvalin.Level.Balls.Scripts;
using UnityEngine;
using Welvalin.Shared.Utils;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Bricks;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class StickyPaddleBuff : BaseBonus
	{
		public override BonusMode BonusMode => BonusMode.StickyPaddle;
	}
}
