/*
 * Exposes the Animator's IsMove bool, hashed once, which callers toggle through SetMovingState.
 */
using UnityEngine;

namespace Welvalin.Bricks.Animations
{
    public class MovableBrickAnimator : BrickAnimator
    {
        private static readonly int IsMove = Animator.StringToHash("IsMove");

        public void SetMovingState(bool isMove)
        {
            Animator.SetBool(IsMove, isMove);
        }
    }
}
