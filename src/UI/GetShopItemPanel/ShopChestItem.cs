using System;
using Welvalin.UI.Shop.Enums;
using UnityEngine;

namespace Welvalin.UI.GetShopItemPanel
{
    [Serializable]
    public class ShopChestItem
    {
        public ChestType ChestType;
        public GameObject GameObject;
        [FMODUnity.EventRef] public string SoundEvent;
        public Animator Animator;
    }
}
