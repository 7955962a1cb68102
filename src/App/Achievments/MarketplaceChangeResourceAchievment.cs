/*
 * Completes as soon as the market exchange position manager holds at least one finished exchange,
 * checked at initialization and on each MarketplaceExchangeFinished message.
 */
using Welvalin.EventSystem.Messages;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Achievments {
    public class MarketplaceChangeResourceAchievment : BaseAchievment {
        
        public MarketplaceChangeResourceAchievment(AchievmentId id) : base(id) {
            Messeges.Add(MessageType.MarketplaceExchangeFinished);
        }

        public override void CheckCondition() {
            if (MapManager.MarketExchangePositionManager.ExchangeFinishedPositions.Count > 0) {
                CompleteAchievement();
            }
        }
    }
}
