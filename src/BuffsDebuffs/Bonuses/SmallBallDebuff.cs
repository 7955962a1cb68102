/*
 * SmallBall debuff whose radius and damage multipliers both default to 0.5, half the BigBallBuff
 * defaults.
 */
using Welvalin.Enums;
using I2.Loc;
using UnityEngine;
using Welvalin.Shared.Utils;
using Welvalin.Arkanoid;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class SmallBallDebuff : BaseBonus
	{
		public float radiusMultiplier = 0.5f;
		public float damageMultiplier = 0.5f;
		public override BonusMode BonusMode => BonusMode.SmallBall;
	}
}
