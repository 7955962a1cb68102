/*
 * FallingPaddle debuff that declares its mode and a public Speed tuning value.
 */
using Welvalin.Enums;
using I2.Loc;
using Welvalin.Arkanoid;
using Welvalin.Level.Balls.Scripts;
using UnityEngine;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class FallingPaddleDebuff : BaseBonus
	{
		public float Speed;
		private float _currentSpeed;
		private float _time;
		public override BonusMode BonusMode => BonusMode.FallingPaddle;
	}
}
