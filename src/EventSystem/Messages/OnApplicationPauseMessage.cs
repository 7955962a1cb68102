/*
 * Message of type OnApplicationPause carrying the pause flag. MessagingSystem builds it inside its
 * own pause callback and dispatches it immediately instead of through the queue.
 */
using UnityEngine;

namespace Welvalin.EventSystem.Messages
{
    public class OnApplicationPauseMessage : IMessage
    {
        #region Public

        public OnApplicationPauseMessage(bool isPaused)
        {
            IsPaused = isPaused;
        }

        #endregion
        
        #region IMessage

        public bool IsPaused { get; private set; }

        #endregion
        

        #region IMessage

        public MessageType Type => MessageType.OnApplicationPause;

        #endregion
    }
}
