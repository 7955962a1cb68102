/*
 * Registers an info card for each configured level object the player has not seen and whose tag is
 * on an object now in the scene.
 */
using Welvalin.ArkanoidLevel.InfoCard;
using Welvalin.Arkanoid.LevelMessages.Enums;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    public class LevelObjectInfoController : BaseInfoController
    {
        [SerializeField] private LevelObjectInfo[] _levelObjectsInfo;
        
        public override void Show()
        {
            foreach (LevelObjectInfo levelObjectInfo in _levelObjectsInfo)
            {
                if(Player.IsShowedInfoCards(levelObjectInfo))
                    continue;
                // FindWithTag returns only active objects, so a tagged object that is currently
                // inactive gets no card.
                if (GameObject.FindWithTag(levelObjectInfo.LevelObjectTag) == null) 
                    continue;
                var info = levelObjectInfo;
                Level.LevelMessagesManager.Register(LevelMessageType.InfoCard, (onComplete) => { Open(info, onComplete); });
            }
        }
    }
}
