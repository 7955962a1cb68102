/*
 * Completes when the configured house has status Opened, checked at initialization and on each
 * LevelComplete message; an unknown house id leaves it pending.
 */
using Welvalin.EventSystem.Messages;
using Welvalin.Map.Houses.Enums;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Achievments {
    public class LevelCompleteAchievment : BaseAchievment {

        private readonly int _houseId;

        public LevelCompleteAchievment(AchievmentId id, int houseId) : base(id) {
            _houseId = houseId;
            Messeges.Add(MessageType.LevelComplete);
        }

        public override void CheckCondition() {
            var houseModel = MapManager.GetHouseById(_houseId);
            if (houseModel == null) {
                return;
            }

            if (houseModel.Status == HouseStatus.Opened) {
                CompleteAchievement();
            }
        }
    }
}
