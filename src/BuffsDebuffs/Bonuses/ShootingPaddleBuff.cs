/*
 * ShootingPaddle buff that only supplies its mode, which drives the localization key and the bonus
 * messages.
 */
using Welvalin.Enums;
using I2.Loc;
using UnityEngine;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Welvalin.Arkanoid;
using Welvalin.Level.Balls.Scripts;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class ShootingPaddleBuff : BaseBonus
	{
		public override BonusMode BonusMode => BonusMode.ShootingPaddle;
	}
}
