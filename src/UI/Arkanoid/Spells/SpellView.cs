using static Welvalin.Shared.Scripts.Game;
using TMPro;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Spells
{
    using Level = Welvalin.Arkanoid.Level;

    public class SpellView : MonoBehaviour
    {
        private static readonly int OpenTrigger = Animator.StringToHash("Open");
        private static readonly int CloseTrigger = Animator.StringToHash("Close");

        [SerializeField] private TextMeshProUGUI _spellCountLabel;
        [SerializeField] private GameObject _noSpellEffect;
        [SerializeField] private GameObject _onTapEffect;
        [SerializeField] private GameObject _selectedEffect;
        [SerializeField] private GameObject _useTip;
        [SerializeField] private Animator _animator;

        private AbstractSpellController _spellController;
        private Level _level;

        public bool IsOpened { get; private set; }

        public Level Level => _level ?? (_level = FindObjectOfType<Level>());

        private AbstractSpellController SpellController =>
            _spellController ?? (_spellController = GetComponent<AbstractSpellController>());

        public void Refresh(bool isUseTipAllow = false)
        {
            var spell = SpellController.Spell;
            var spellCount = Player.GetSpellCount(spell.SpellCategory);

            _spellCountLabel.text = spellCount.ToString();
            _spellCountLabel.gameObject.SetActive(spellCount > 0);
            _noSpellEffect.SetActive(spellCount <= 0 && !spell.IsSpellEnabled);
            _useTip.SetActive(isUseTipAllow && spellCount > 0);
        }

        public void OnTap()
        {
            _useTip.SetActive(false);
            _onTapEffect.SetActive(false);
            _onTapEffect.SetActive(true);
        }

        public void Open()
        {
            IsOpened = true;
            _animator.ResetTrigger(CloseTrigger);
            _animator.SetTrigger(OpenTrigger);
        }

        public void Close()
        {
            if (!IsOpened)
            {
                return;
            }

            IsOpened = false;
            _animator.ResetTrigger(OpenTrigger);
            _animator.SetTrigger(CloseTrigger);
        }

        public void Select(bool isSelected)
        {
            _selectedEffect.SetActive(isSelected);
        }

        public void Show()
        {
            Refresh();
        }

        public void Hide()
        {
            OnHide();
            IsOpened = false;
        }

        public void OnHide()
        {
            _useTip.SetActive(false);
            _onTapEffect.SetActive(false);
        }
    }
}
