/*
 * Shows the single configured resource card when called, unless the player has already seen it.
 */
using Welvalin.Arkanoid.LevelMessages.Enums;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    public class ResourceInfoController : BaseInfoController
    {
        [SerializeField] private ResourceInfo _resourceInfo;

        public override void Show()
        {
            if (Player.IsShowedInfoCards(_resourceInfo))
                return;
            
            // Uses Show here, where the brick and level-object controllers use Register.
            Level.LevelMessagesManager.Show(LevelMessageType.InfoCard, (onComplete) => { Open(_resourceInfo, onComplete); });
        }
    }
}
