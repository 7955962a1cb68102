/*
 * Forwards each collision on this object to OnFenceCollision listeners and exposes the box
 * collider that Decoration switches on and off.
 */
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Level.Scenes.Scripts
{
	public class DecorationFenceCollider : MonoBehaviour
	{
		[SerializeField] private BoxCollider _boxCollider;
		public QAction<Collision> OnFenceCollision = new QAction<Collision>();

		public BoxCollider BoxCollider => _boxCollider;
		
		void OnCollisionEnter(Collision col)
		{
		    OnFenceCollision.Invoke(col);
		}
	}
}
