/*
 * Message of type SceneLoaded carrying the scene name string as given to the constructor, readable
 * through a private-set property.
 */
namespace Welvalin.EventSystem.Messages
{
    public class OnSceneLoadedMessage : IMessage
    {
        #region Public

        public OnSceneLoadedMessage(string sceneName)
        {
            SceneName = sceneName;
        }

        #endregion
        
        #region IMessage 

        public string SceneName { get; private set; }

        public MessageType Type => MessageType.SceneLoaded;

        #endregion
    }
}
