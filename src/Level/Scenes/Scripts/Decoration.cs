/*
 * Shows, hides and plays hit animations on a spell wall, and enables its fence collider only while
 * the wall is shown.
 */
using UnityEngine;

namespace Welvalin.Level.Scenes.Scripts
{
	public class Decoration : MonoBehaviour
	{
		private const string ShowTrigger = "Show";
		private const string HideTrigger = "Hide";
		private const string HitTrigger = "Hit";

		[SerializeField] private Animator _wallSpellAnimator;
		[SerializeField] private DecorationFenceCollider _fenceCollider;

		public DecorationFenceCollider FenceCollider => _fenceCollider;

		public void ShowWall()
		{
			ResetTriggers();
			_wallSpellAnimator.SetTrigger(ShowTrigger);
			_fenceCollider.BoxCollider.enabled = true;
		}

		public void HideWall()
		{
			ResetTriggers();
			_wallSpellAnimator.SetTrigger(HideTrigger);
			_fenceCollider.BoxCollider.enabled = false;
		}
		
		public void HitWall()
		{
		    // Resetting first replaces a hit that was queued but not yet consumed with this one.
		    _wallSpellAnimator.ResetTrigger(HitTrigger);
			_wallSpellAnimator.SetTrigger(HitTrigger);
		}

		/// <summary>
		/// Clears both Show and Hide, so a pending opposite trigger can't play after the newest
		/// call.
		/// </summary>
		private void ResetTriggers()
		{
			_wallSpellAnimator.ResetTrigger(HideTrigger);
			_wallSpellAnimator.ResetTrigger(ShowTrigger);
		}
	}
}
