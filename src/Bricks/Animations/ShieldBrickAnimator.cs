/*
 * OnBrickDestroyEnd is a hook that raises BrickDestroyEnd for the shield brick's subscribers.
 */
using Welvalin.Shared.Library;

namespace Welvalin.Bricks.Animations
{
    public sealed class ShieldBrickAnimator : BrickAnimator
    {
        public QAction BrickDestroyEnd = new QAction();

        public void OnBrickDestroyEnd()
        {
            BrickDestroyEnd.Invoke();
        }
    }
}
