/*
 * Pack content entry for an amount of one resource type; its Type is always Resource.
 */
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Purchasing
{
    public class ResourceContentItem : PackContentItem
    {
        public ResourceType ResourceType { get; set; }
        public override PackItemType Type => PackItemType.Resource; 
    }
}
