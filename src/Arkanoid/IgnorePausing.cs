/*
 * Empty marker component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Welvalin.Arkanoid
{
	public class IgnorePausing: MonoBehaviour 
	{
	}
}
