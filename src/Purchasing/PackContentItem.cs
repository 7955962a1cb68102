/*
 * Base for a pack content entry: an amount plus the kind each subclass reports.
 */
namespace Welvalin.Purchasing
{
    public abstract class PackContentItem
    {
        public int Count { get; set; }

        public abstract PackItemType Type { get; }
    }
}
