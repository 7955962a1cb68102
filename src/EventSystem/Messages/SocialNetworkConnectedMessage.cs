/*
 * Message of type SocialNetworkConnected carrying the SocialNetworkType passed to the constructor,
 * so listeners can tell which network it refers to; the setter is private.
 */
using Welvalin.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class SocialNetworkConnectedMessage : IMessage
    {
        #region Public

        public SocialNetworkConnectedMessage(SocialNetworkType socialNetwork)
        {
            SocialNetwork = socialNetwork;
        }

        #endregion
        
        #region IMessage interface

        public MessageType Type => MessageType.SocialNetworkConnected;

        public SocialNetworkType SocialNetwork { get; private set; }

        #endregion
    }
}
