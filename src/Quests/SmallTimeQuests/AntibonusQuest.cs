/*
 * A small-time quest that carries a BonusMode. The mode is serialized under "BonusMode", takes
 * part in equality and serves as the sprite name. When base InitLevel accepts the level, the mode
 * is set as the level's default bonus.
 */
using Welvalin.Arkanoid;
using Welvalin.Enums;

namespace Welvalin.Quests.SmallTimeQuests
{
    public sealed class AntibonusQuest : SmallTimeQuest
    {
        private const string BonusModeKey = "BonusMode";

        public BonusMode BonusMode;

        public AntibonusQuest()
        {
            Category = SmallTimeQuestCategory.Antibonus;
        }

        public override JSONObject ToJson()
        {
            JSONObject result = base.ToJson();
            result.AddField( BonusModeKey, (int) BonusMode );
            return result;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);
            BonusMode = (BonusMode) (int)jsonObject[BonusModeKey].i;
        }

        public override bool IsEqual(Quest quest)
        {
            // The && short-circuits, so the cast to AntibonusQuest runs only after base.IsEqual
            // has returned true.
            return base.IsEqual(quest) && BonusMode == ((AntibonusQuest) quest).BonusMode;
        }

        public override bool InitLevel( Arkanoid.Level level )
        {
            // The level's default bonus is changed only when the base accepts the level; otherwise
            // false is returned and the level is left as it was.
            if( base.InitLevel( level ) ) {
                level.DefaultLevelBonus = BonusMode;
                return true;
            }
            return false;
        }

        public override string GetQuestSpriteName()
        {
            return BonusMode.ToString();
        }
    }
}
