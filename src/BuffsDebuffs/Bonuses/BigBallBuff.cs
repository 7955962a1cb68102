/*
 * BigBall buff with radius and damage multipliers defaulting to 2; when accepted, its mode makes
 * every ball play the catch effect.
 */
using Welvalin.Enums;
using I2.Loc;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Arkanoid;
using Welvalin.Level.Balls.Scripts;
using UnityEngine;
using Welvalin.Shared.Utils;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class BigBallBuff : BaseBonus
	{
		public float radiusMultiplier = 2f;
		public float damageMultiplier = 2f;
		public override BonusMode BonusMode => BonusMode.BigBall;
	}
}
