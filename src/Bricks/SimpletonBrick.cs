/*
 * A plain brick that only reports the Simple category.
 */
namespace Welvalin.Bricks
{
    public sealed class SimpletonBrick : Brick
    {
        protected override BrickCategory Category
        {
            get { return BrickCategory.Simple; }
        }
    }
}
