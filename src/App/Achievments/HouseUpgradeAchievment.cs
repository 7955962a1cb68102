/*
 * Completes once the houses of one episode reach a level threshold, rechecked on each UpgradeHouse
 * message. CheckType chooses the rule: Any needs at least one house at or above the level, All
 * needs every house there.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Map.Houses.Models;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Achievments {
    public class HouseUpgradeAchievment : BaseAchievment {
        public enum CheckType {
            Any,
            All
        }
        private readonly int _houseLevel;
        private readonly int _episodeId;

        private readonly CheckType _checkType;

        public HouseUpgradeAchievment(AchievmentId id, int houseLevel, int episodeId, CheckType checkType ) : base(id) {
            _houseLevel = houseLevel;
            _episodeId = episodeId;
            _checkType = checkType;
            Messeges.Add(MessageType.UpgradeHouse);
        }

        public override void CheckCondition() {
            var housesInEpisode = MapManager.GetHouseModelsByEpisode(_episodeId);

            // An episode with no houses never completes, so All cannot succeed on an empty array.
            if (housesInEpisode == null || housesInEpisode.Length == 0) {
                return;
            }

            var isComplete = _checkType == CheckType.Any ? CheckAny(housesInEpisode) : CheckAll(housesInEpisode);

            if (isComplete) {
                CompleteAchievement();
            }
        }

        /// <summary>
        /// Example: threshold 3 and levels 3, 2, 4: the 2 stops the loop and this returns false,
        /// while CheckAny returns true at the first 3.
        /// </summary>
        private bool CheckAll(HouseModel[] housesInEpisode) {
            var isComplete = true;
            
            foreach (var houseModel in housesInEpisode) {
                if (houseModel.Level < _houseLevel) {
                    isComplete = false;
                    break;
                }
            }

            return isComplete;
        }

        private bool CheckAny(HouseModel[] housesInEpisode) {
            var isComplete = false;
            
            foreach (var houseModel in housesInEpisode) {
                if (houseModel.Level >= _houseLevel) {
                    isComplete = true;
                    break;
                }
            }

            return isComplete;
        }
    }
}
