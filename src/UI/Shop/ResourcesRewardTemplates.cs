using System;
using System.Linq;
using UnityEngine;

namespace Welvalin.UI.Shop
{
    public class ResourcesRewardTemplates : MonoBehaviour
    {
        [Serializable]
        public class Template
        {
            public GameObject Root;
            public ShopItemContent[] Slots;
        }

        [SerializeField] private Template[] _templates;

        public ShopItemContent[] Init(int count)
        {
            var template = _templates.Where(x => x.Slots.Length >= count).OrderBy(x => x.Slots.Length).FirstOrDefault()
                           ?? _templates.OrderBy(x => x.Slots.Length).Last();
            foreach (var item in _templates)
            {
                item.Root.SetActive(item == template);
            }

            return template.Slots.Take(count).ToArray();
        }

        public static void UpdateState(bool active, ShopItemContent[] contents)
        {
            foreach (var content in contents)
            {
                content.gameObject.SetActive(active);
            }
        }
    }
}
