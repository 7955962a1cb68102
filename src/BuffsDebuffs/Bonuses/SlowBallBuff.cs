/*
 * SlowBall buff with a speed multiplier defaulting to 0.5; when accepted, its mode makes every
 * ball play the catch effect.
 */
using Welvalin.Enums;
using I2.Loc;
using Welvalin.Arkanoid;
using Welvalin.Level.Balls.Scripts;
using UnityEngine;
using Welvalin.Shared.Utils;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class SlowBallBuff : BaseBonus
	{
		public float speedMultiplier = 0.5f;
		public override BonusMode BonusMode => BonusMode.SlowBall;
	}
}
