/*
 * Describes a shop pack: identity, store ids, price, chest type and one or more content
 * variations, of which SelectedIndex picks the one Items returns. It is built from a chest type
 * with ready content, from a JSON object, or from a chest type with price items converted to
 * resource entries. Each constructor starts at variation 0.
 */
using System;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.UI.Shop.Enums;

namespace Welvalin.Purchasing
{
    public sealed class PackItemData
    {
        public ChestType ChestType;

        public PackItemData(ChestType type, PackContentItem[] packContentItems)
        {
            // The given items become the only variation.
            ChestType = type;
            AllContentVariations = new PackContentItem[1][] {packContentItems};
            SelectedIndex = 0;
        }

        /// <summary>
        /// Reads fixed fields from JSON. The store product id is Config.ShopProductIdPrefix plus a
        /// suffix when apple_product_id_suffix exists; otherwise it is taken whole from
        /// apple_product_id.
        /// </summary>
        public PackItemData(JSONObject jObject)
        {
            SelectedIndex = 0;

            Id = (int)jObject["id"].i;
            Name = jObject["name"].str;
            AppleId = jObject["apple_id"].str;

            if (jObject.HasField("apple_product_id_suffix"))
            {
                AppleProductId = Config.ShopProductIdPrefix + jObject["apple_product_id_suffix"].str;
            }
            else
            {
                AppleProductId = jObject["apple_product_id"].str;
            }

            Price = jObject["price"].f;
            
            
            // Enum.Parse matches the enum member name and throws on a name that is not defined.
            ChestType = (ChestType)Enum.Parse(typeof(ChestType), jObject["chest_type"].str);

            if (jObject["allContentVariations"] != null)
            {
                AllContentVariations = new PackContentItem[jObject["allContentVariations"].Count][];

                for (int i = 0; i < AllContentVariations.Length; i++)
                {
                    var all_content_variation = jObject["allContentVariations"][i];

                    AllContentVariations[i] = new PackContentItem[all_content_variation.Count];

                    for (int j = 0; j < AllContentVariations[i].Length; j++)
                    {
                        var item = all_content_variation[j];

                        // Entry types are matched against PackItemType member names; a type
                        // matching neither case leaves a null entry in the variation.
                        switch (item["type"].str)
                        {
                            case nameof(PackItemType.Resource):
                                AllContentVariations[i][j] = new ResourceContentItem()
                                {
                                    Count = (int)item["count"].i,
                                    ResourceType = (ResourceType)Enum.Parse(typeof(ResourceType), item["category"].str)
                                };
                                break;
                            case nameof(PackItemType.Spell):
                                AllContentVariations[i][j] = new SpellContentItem()
                                {
                                    Count = (int)item["count"].i,
                                    SpellCategory =
                                        (SpellCategory)Enum.Parse(typeof(SpellCategory), item["category"].str)
                                };
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps each price item as a resource entry with its count, forming the single variation.
        /// </summary>
        public PackItemData(ChestType type, PriceItem[] priceItems)
        {
            ChestType = type;
            AllContentVariations = new PackContentItem[1][];

            var contentItems = new PackContentItem[priceItems.Length];

            for (var i = 0; i < priceItems.Length; i++)
            {
                contentItems[i] = new ResourceContentItem()
                {
                    Count = priceItems[i].Count,
                    ResourceType = priceItems[i].Resource
                };
            }

            AllContentVariations[0] = contentItems;

            SelectedIndex = 0;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string AppleId { get; set; }

        public string AppleProductId { get; set; }

        public float Price { get; set; }

        /// <summary>
        /// Returns the items of the selected variation.
        /// </summary>
        public PackContentItem[] Items => GetContentByVariationIndex(SelectedIndex);

        private PackContentItem[][] AllContentVariations { get; set; }

        /// <summary>
        /// Returns 0 when the variations array was never set.
        /// </summary>
        public int VariationsCount => AllContentVariations?.Length ?? 0;

        public int SelectedIndex { get; set; }

        /// <summary>
        /// Returns null when there are no variations and falls back to the first one for an
        /// out-of-range index: with 3 variations, indexes 5 and -1 both give variation 0.
        /// </summary>
        public PackContentItem[] GetContentByVariationIndex(int index)
        {
            if (AllContentVariations == null || AllContentVariations.Length == 0)
            {
                return null;
            }

            if (index < 0 || index >= AllContentVariations.Length)
            {
                return AllContentVariations[0];
            }

            return AllContentVariations[index];
        }
    }
}
