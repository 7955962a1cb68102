/*
 * Shows the spell info card for one category, then reports back through a callback. Init must run
 * before Show. The callback fires at once if no unseen card matches; otherwise it fires from
 * OnClose after the card closes.
 */
using System;
using System.Linq;
using Welvalin.ArkanoidLevel.InfoCard;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    public class SpellInfoController : BaseInfoController
    {
        [SerializeField] private SpellInfo[] _spellsInfo;
        private SpellCategory _spellCategory;
        private Action _onCloseOrNotFound;
        
        public void Init(SpellCategory spellCategory, Action onCloseOrNotFound)
        {
            _spellCategory = spellCategory;
            _onCloseOrNotFound = onCloseOrNotFound;
        }
        
        public override void Show()
        {
            var info = _spellsInfo.FirstOrDefault(x => x.SpellCategory == _spellCategory && !Player.IsShowedInfoCards(x));
            if (info == null)
            {
                _onCloseOrNotFound.Invoke();
                return;
            }
            
            Level.LevelMessagesManager.Show(LevelMessageType.InfoCard, (onComplete) => { Open(info, onComplete); });
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Called after base.OnClose, so the caller continues only once the base close handling
            // has run.
            _onCloseOrNotFound.Invoke();
        }
    }
}
