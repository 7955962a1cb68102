/*
 * Completes when the house the map manager reports as current belongs to the configured episode,
 * checked at initialization and on each EnterToEpisode message; a missing house leaves it pending.
 */
using Welvalin.EventSystem.Messages;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Achievments {
    public class EnterToEpisodeAchievment : BaseAchievment {

        private int _episodeId;

        public EnterToEpisodeAchievment(AchievmentId id, int episodeId) : base(id) {
            _episodeId = episodeId;
            Messeges.Add(MessageType.EnterToEpisode);
        }

        public override void CheckCondition() {
            int currentId = MapManager.GetCurrentHouseId();
            var houseModel = MapManager.GetHouseById(currentId);
            if (houseModel!= null && houseModel.Settings.EpisodeId == _episodeId) {
                CompleteAchievement();
            }
        }
    }
}
