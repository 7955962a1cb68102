/*
 * Brick view whose damage states stay as Start left them, because ChangeMaterial is overridden to
 * do nothing.
 */
namespace Welvalin.Bricks.BrickView
{
    public class BreederBrickView : BrickView
    {
        protected override void ChangeMaterial(Brick brick)
        {
        }
    }
}
