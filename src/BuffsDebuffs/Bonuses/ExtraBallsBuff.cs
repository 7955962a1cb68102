/*
 * ExtraBalls buff with a public ball count defaulting to 2; when accepted, its mode makes every
 * ball play the catch effect.
 */
using I2.Loc;
using Welvalin.Arkanoid;
using Welvalin.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class ExtraBallsBuff : BaseBonus
	{
		public int numberOfBalls = 2;
		public override BonusMode BonusMode => BonusMode.ExtraBalls;
	}
}
