/*
 * Builds the share text for a completed achievement: the localized template filled with the app
 * name, then a space and the app link.
 */
using I2.Loc;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.NativeSharing.Messages
{
    public class AchievementCompletedMessage : IBaseMessage
    {
        public MessageType MessageType => MessageType.AchievementCompleted;

        public string BuildMessage()
        {
            return string.Format(ScriptLocalization.Main.native_sharing_message_new_ach_no_link,
                ScriptLocalization.Main.App_name) + " " + Config.AppLink;
        }
    }
}
