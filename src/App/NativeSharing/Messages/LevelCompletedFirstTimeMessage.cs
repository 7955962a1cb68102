/*
 * Builds the share text for a level completed for the first time, from the given house model.
 */
using I2.Loc;
using Welvalin.Map.Houses.Models;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.NativeSharing.Messages
{
    public class LevelCompletedFirstTimeMessage : IBaseMessage
    {
        private readonly HouseModel _houseModel;

        public LevelCompletedFirstTimeMessage(HouseModel houseModel)
        {
            _houseModel = houseModel;
        }

        public MessageType MessageType => MessageType.LevelCompletedFirstTime;

        public string BuildMessage()
        {
            // The house settings Id is the template's first argument and the app name its second.
            // The app link is appended after a space.
            return string.Format(ScriptLocalization.Main.native_sharing_message_win_no_link, _houseModel.Settings.Id,
                ScriptLocalization.Main.App_name) + " " + Config.AppLink;
        }
    }
}
