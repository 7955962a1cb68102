using System;
using Welvalin.Level.Scenes.Scripts.Enums;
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
        private IGamePhasePanelItem[] _gamePhasePanelItems;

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

        private void Awake()
        {
            _gamePhasePanelItems = GetComponentsInChildren<IGamePhasePanelItem>(true);
        }

        private void OnEnable()
        {
            Level.OnLevelPhaseChanged += LevelPhaseChanged;
        }

        private void OnDisable()
        {
            Level.OnLevelPhaseChanged -= LevelPhaseChanged;
        }

        private void LevelPhaseChanged(LevelPhase levelPhase)
        {
            var isGamePhase = levelPhase == LevelPhase.SelectBall || levelPhase == LevelPhase.Game || levelPhase == LevelPhase.BallDied;
            foreach (var item in _gamePhasePanelItems)
            {
                if (isGamePhase)
                {
                    item.Open();
                }
                else
                {
                    item.Close();
                }
            }
        }
    }
}
