/*
 * Hooks a spell avatar button to its controller: Init wires the click and shows the no-spell
 * marker only when the player has none of that spell category and the spell is not enabled. A
 * click closes the parent panel before forwarding to the controller.
 */
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Arkanoid.Spells
{
    public class SpellViewHintAvatar : MonoBehaviour
    {
        [SerializeField] private GameObject _noSpell;
        [SerializeField] private AbstractSpellController _spellController;
        [SerializeField] private Button _button;

        public UseSpellPanel ParentPanel { get; private set; }

        public void Init(UseSpellPanel parentPanel)
        {
            ParentPanel = parentPanel;
            // Clearing first keeps repeated Init calls from stacking click handlers.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(OnClick);
            int count = Player.GetSpellCount(_spellController.Spell.SpellCategory);

            _noSpell.SetActive(count <= 0 && !_spellController.Spell.IsSpellEnabled);
        }

        private void OnClick()
        {
            if (_spellController == null)
            {
                return;
            }

            ParentPanel.Close();
            _spellController.OnClick();
        }
    }

}
