/*
 * Completes when the interaction object with the given alias reaches Working status, checked on
 * InteractiveObjectBuilded messages, and asks for sharing through NeedShare.
 */
using Welvalin.EventSystem.Messages;
using Welvalin.Map.InteractionObjects.Enums;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Achievments {
    public class RepairAchievment : BaseAchievment {

        public InteractionObjectAlias ObjectAlias { get; private set; }

        public RepairAchievment(AchievmentId id, InteractionObjectAlias objectAlias) : base(id) {
            ObjectAlias = objectAlias;
            Messeges.Add(MessageType.InteractiveObjectBuilded);
        }

        public override void CheckCondition() {
            var settings = MapManager.GetInteractionObjectByAlias(ObjectAlias);
            // An alias the map manager can't resolve leaves the achievement pending until a later
            // message.
            if (settings == null) {
                return;
            }

            if (settings.Status == InteractionObjectStatus.Working) {
                CompleteAchievement();
            }
        }

        public override bool NeedShare() {
            return true;
        }
    }
}
