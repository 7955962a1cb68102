/*
 * Base for player spells. It keeps IsSpellEnabled, which Activate sets while playing the FMOD
 * activation event, and which Deactivate clears before invoking OnDeactivate. Subclasses override
 * Activate and call base.Activate only after their own checks pass.
 */
using Welvalin.Arkanoid;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using FMODUnity;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Spells
{
	using Level = Welvalin.Arkanoid.Level;

	public abstract class BaseSpell : MonoBehaviour
	{
		[SerializeField, EventRef] string _spellActivate;
		
		Level _level;
		
		public QAction OnDeactivate = new QAction();

		public abstract SpellCategory SpellCategory { get; }

		protected BaseSpell()
		{
			IsSpellEnabled = false;
		}

		public virtual void Activate()
		{
			IsSpellEnabled = true;
			
			RuntimeManager.PlayOneShot(_spellActivate);
		}

		public virtual void Deactivate()
		{
			IsSpellEnabled = false;
			OnDeactivate.Invoke();
		}

		public bool IsSpellEnabled { get; private set; }

		protected Level Level => _level ??= FindObjectOfType<Level>();
	}
}
