/*
 * Message of type ResourceAppeared carrying a single ResourceType value, fixed at construction, so
 * listeners for that type learn which kind of resource it was.
 */
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.EventSystem.Messages.LevelMessages
{
    public class ResourceAppearedMessage : IMessage
    {
        #region Public

        public ResourceAppearedMessage(ResourceType resourceType)
        {
            ResourceType = resourceType;
        }

        #endregion
    
        #region IMessage 

        public MessageType Type => MessageType.ResourceAppeared;

        public ResourceType ResourceType { get; private set; }

        #endregion
    }
}
