/*
 * Message of type AfterLevelCompletedFirstTime carrying a level id and a Transform; both are
 * public fields rather than private-set properties, so they stay writable after construction.
 */
using UnityEngine;

namespace Welvalin.EventSystem.Messages
{
    public class AfterLevelCompletedFirstTimeMessage : IMessage
    {
        #region Public

        public int LevelId;
        public Transform HouseTransform;

        public AfterLevelCompletedFirstTimeMessage(int levelId, Transform houseTransform)
        {
            LevelId = levelId;
            HouseTransform = houseTransform;
        }

        #endregion

        #region IMessage

        public MessageType Type => MessageType.AfterLevelCompletedFirstTime;

        #endregion
    }
}
