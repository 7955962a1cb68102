/*
 * Message tagged MarketplaceExchangeFinished that carries no data; receivers rely on its type
 * alone.
 */
namespace Welvalin.EventSystem.Messages
{
    public class MarketplaceExchangeFinished : IMessage
    {
        #region IMessage

        public MessageType Type => MessageType.MarketplaceExchangeFinished;

        #endregion
    }
}
