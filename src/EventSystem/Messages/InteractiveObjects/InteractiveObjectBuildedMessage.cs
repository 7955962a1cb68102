/*
 * Message of type InteractiveObjectBuilded carrying the alias of an interaction object, with a
 * helper that tells listeners whether that alias is an episode blocker.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages.InteractiveObjects
{
    public class InteractiveObjectBuildedMessage : IMessage
    {
        #region Public

        public InteractiveObjectBuildedMessage(InteractionObjectAlias objectAlias)
        {
            ObjectAlias = objectAlias;
        }

        #endregion
        
        #region IMessage

        public MessageType Type => MessageType.InteractiveObjectBuilded;

        public InteractionObjectAlias ObjectAlias { get; private set; }

        #endregion

        /// <summary>
        /// Returns true only for EpisodeBlockerEpisode1, 2 or 3; any other alias yields false.
        /// </summary>
        public bool IsEpisodeBlockerMessage()
        {
            return ObjectAlias == InteractionObjectAlias.EpisodeBlockerEpisode1
                || ObjectAlias == InteractionObjectAlias.EpisodeBlockerEpisode2
                || ObjectAlias == InteractionObjectAlias.EpisodeBlockerEpisode3;
        }
    }
}
