/*
 * Kills any collider tagged Ball that enters this trigger by calling Die on its Ball component.
 */
using Welvalin.Level.Balls.Scripts;
using UnityEngine;

namespace Welvalin.Level.Scenes.Scripts
{
	public class BottomWall : MonoBehaviour
	{
		private void OnTriggerEnter(Collider other)
		{
			if (!other.CompareTag("Ball"))
			{
				return;
			}

			var ball = other.GetComponent<Ball>();
			ball.Die();
		}
	}
}
