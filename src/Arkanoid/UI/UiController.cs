using System;
using Welvalin.Shared.Scripts.Enums;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.Arkanoid.UI
{
    public class UiController : MonoBehaviour
    {
        [SerializeField] private BuySpellPanel.BuySpellPanel _buySpellPanel;
        [SerializeField] private RectTransform _comboTextContainer;

        private Level _level;

        private Level Level => _level ?? (_level = FindObjectOfType<Level>());

        public void BuySpell(SpellCategory spellCategory, Action onBought)
        {
            Level.Pause();
            _buySpellPanel.Init(spellCategory, onBought);
            PanelsManager.Instance.ShowPanel(_buySpellPanel);
        }

        public GameObject InstantiateComboTextAction(GameObject prefab)
        {
            return Instantiate(prefab, _comboTextContainer);
        }
    }
}
