/*
 * Shows the bonus info card, skipping it when the bonus mode is None or the card was already
 * recorded as shown. Otherwise it enqueues an action message and hands the level message manager a
 * callback that opens the card.
 */
using Welvalin.ArkanoidLevel.InfoCard;
using Welvalin.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    public class BonusInfoController : BaseInfoController
    {
        [SerializeField]
        BonusInfo _bonuseInfo;
        
        BonusMode _bonusMode;

        /// <summary>
        /// Must run before Show; without it the mode keeps its default enum value.
        /// </summary>
        public void Init(BonusMode bonusMode)
        {
            _bonusMode = bonusMode;
        }

        public override void Show()
        {
            if (_bonusMode == BonusMode.None)
                return;

            if (Player.IsShowedInfoCards(_bonuseInfo)) 
                return;
            
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new ActionPerformedMessage(UserAction.InfoCardBonusShowed));

            Level.LevelMessagesManager.Show(LevelMessages.Enums.LevelMessageType.InfoCard, onComplete =>
            {
                Open(_bonuseInfo, onComplete);
            });
        }
    }
}
