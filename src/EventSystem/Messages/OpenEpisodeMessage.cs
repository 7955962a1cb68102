/*
 * Message carrying an episode id whose Type is EnterToEpisode, so listeners must register under
 * that type to receive it.
 */
namespace Welvalin.EventSystem.Messages
{
    public class OpenEpisodeMessage : IMessage
    {
        #region Public

        public OpenEpisodeMessage(int episodeId)
        {
            EpisodeId = episodeId;
        }

        #endregion
        
        #region IMessage 

        public MessageType Type => MessageType.EnterToEpisode;
        
        #endregion
        
        
        public int EpisodeId { get; private set; }
        
        
    }
}
