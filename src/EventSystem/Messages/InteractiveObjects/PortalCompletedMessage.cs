/*
 * Message of type PortalCompleted carrying one episode id, held in a public readonly field set by
 * the constructor.
 */
using UnityEngine;

namespace Welvalin.EventSystem.Messages.InteractiveObjects
{
    public class PortalCompletedMessage : IMessage
    {
        #region Variables
        
        public readonly int EpisodeId;

        #endregion
        
        public PortalCompletedMessage(int episodeId)
        {
            EpisodeId = episodeId;
        }

        public MessageType Type => MessageType.PortalCompleted;
    }
}
