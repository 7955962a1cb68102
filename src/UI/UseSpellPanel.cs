using System;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.UI.Arkanoid.Spells;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI
{
    public class UseSpellPanel : ModalPanel
    {
        [SerializeField] private SpellViewHintAvatar[] _spellAvatars;
        [SerializeField] private Button _closeButton;

        public void Init(Action onCancel)
        {
            OnCancelAction = onCancel;

            foreach (var spellAvatar in _spellAvatars)
            {
                spellAvatar.Init(this);
            }

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnCancel);
        }
    }
}
