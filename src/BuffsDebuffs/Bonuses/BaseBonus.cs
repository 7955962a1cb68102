/*
 * Abstract root of a bonus pickup. Each subclass supplies a BonusMode, which also forms the
 * localization key, so BigBall gives "Main/bonus_name_BigBall". From Start until it is destroyed,
 * it listens to Level.OnBallDied and destroys itself when any ball dies.
 */
using I2.Loc;
using Welvalin.Arkanoid;
using Welvalin.Enums;
using Welvalin.Level.Balls.Scripts;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	using Level = Welvalin.Arkanoid.Level;

	public abstract class BaseBonus : MonoBehaviour
	{
		[SerializeField] GameObject _body;
		[SerializeField] Bonus _bonus;
		
		Level _level;

		public abstract BonusMode BonusMode { get; }
		public GameObject Body => _body;
		public Bonus Bonus => _bonus;

		public string GetLocalizationKey() => "Main/bonus_name_" + BonusMode;
		Level Level => _level ??= FindObjectOfType<Level>();
		
		void Start()
		{
			Level.OnBallDied += OnBallDied;
		}

		void OnDestroy()
		{
			Level.OnBallDied -= OnBallDied;
		}

		void OnBallDied(Ball ball)
		{
			Destroy(gameObject);
		}
	}
}
