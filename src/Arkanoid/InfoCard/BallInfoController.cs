/*
 * For each ball info card not yet shown whose ball the player owns, registers an InfoCard entry
 * with the level message manager; when that entry runs, the card opens and keeps the callback that
 * Close later invokes. Fire cards also enqueue an action message at registration time.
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
    public class BallInfoController : BaseInfoController
    {
        [SerializeField]
        BallInfo[] _ballsInfo;

        public override void Show()
        {
            foreach (var info in _ballsInfo)
            {
                if (Player.IsShowedInfoCards(info) || Player.GetBallCount(info.BallCategory) <= 0)
                    continue;

                if (info.BallCategory == Balls.Enums.BallCategory.Fire)
                    MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
                        new ActionPerformedMessage(UserAction.InfoCardFireballShowed));

                var thisInfo = info;
                Level.LevelMessagesManager.Register(LevelMessages.Enums.LevelMessageType.InfoCard, onComplete =>
                {
                    Open(thisInfo, onComplete);
                });
            }
        }
    }
}
