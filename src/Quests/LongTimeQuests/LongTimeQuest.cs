/*
 * Base class for long-time quests, each carrying a Trigger and a category, which it adds to the
 * Quest JSON. Definition data (the trigger definition and the category) goes through
 * ToJson/ParseJson. Progress data (the trigger's fired flag) goes separately through
 * ProgressToJson/ParseJsonProgress. The static FromJson reads the category first to pick the
 * concrete subclass, then has that instance parse the full object. Equality adds a category match
 * to the base check, and UpdateQuest and CopyParams carry the trigger over from another quest.
 */
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Quests.Enums;
using Welvalin.Triggers;


namespace Welvalin.Quests.LongTimeQuests
{
    /// <summary>
    /// Квест на длинное время.
    /// В квест включен триггер {<see cref="Trigger"/>} 
    /// для активации автоматически
    /// </summary>
    public abstract class LongTimeQuest : Quest
    {
        /// <summary>
        /// Starts as a BallProducedTrigger. ParseJson replaces it with the parsed trigger, and
        /// CopyParams replaces it with the old quest's instance.
        /// </summary>
        public Trigger Trigger;
        public LongTimeQuestCategory Category;
        private const string TriggerKey = "Trigger";
        private const string CategoryKey = "Category";
        private const string IsTriggeredKey = "IsTriggered";

        public LongTimeQuest()
        {
            // Default trigger, so Trigger is non-null before any JSON is parsed; ParseJsonProgress
            // calls into whatever trigger is present.
            Trigger = new BallProducedTrigger();
            Type = QuestType.LongTimeQuest;
        }

        public override JSONObject ToJson()
        {
            var data = base.ToJson();
            data.AddField(TriggerKey, Trigger.ToJson());
            // The enum is stored as its integer value, and FromJson and ParseJson cast it back.
            data.AddField(CategoryKey, (int) Category);
            return data;
        }

        public override JSONObject ProgressToJson()
        {
            var data = base.ProgressToJson();
            // Only the trigger's fired flag counts as progress; the trigger definition itself is
            // written by ToJson.
            data.AddField(IsTriggeredKey, Trigger.IsTriggered);
            return data;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);
            Trigger = Trigger.TriggerFromJson(jsonObject[TriggerKey]);
            Category = (LongTimeQuestCategory) (int) jsonObject[CategoryKey].i;
        }

        public override void ParseJsonProgress(JSONObject jsonObject)
        {
            base.ParseJsonProgress(jsonObject);
            // Applies the saved flag to whatever Trigger currently holds, so ParseJson must run
            // first for the parsed trigger to receive it.
            Trigger.SetTriggerStateFromSave(jsonObject[IsTriggeredKey].b);
        }

        public static LongTimeQuest FromJson(JSONObject @object)
        {
            // The category is read before any instance exists. For example, ConnectFacebook yields
            // a ConnectFacebookQuest, whose ParseJson then reads the same category again.
            LongTimeQuestCategory cate = (LongTimeQuestCategory) (int) @object[CategoryKey].i;
            LongTimeQuest result = null;
            switch (cate)
            {
                case LongTimeQuestCategory.UplockEpisodeBlocker:
                    result = new CompleteLevelAndBuildBuildingQuest();
                    break;
                case LongTimeQuestCategory.ConnectFacebook:
                    result = new ConnectFacebookQuest();
                    break;
                case LongTimeQuestCategory.WatchRewardedVideo:
                    result = new WatchRewardedVideoQuest();
                    break;
            }

            // A category with no case yields null rather than an exception, so callers must check
            // the result.
            if (result == null) return null;
            result.ParseJson(@object);
            return result;
        }

        public override bool IsEqual(Quest quest)
        {
            if (base.IsEqual(quest) == false)
            {
                return false;
            }

            LongTimeQuest longTimeQuest = (LongTimeQuest) quest;
            // Two long-time quests match only when the base check passes and their categories are
            // equal.
            return Category == longTimeQuest.Category;
        }

        public override void UpdateQuest(Quest quest)
        {
            base.UpdateQuest(quest);
            LongTimeQuest timeQuest = (LongTimeQuest) quest;
            // Only the trigger is refreshed here; the category stays as it was.
            Trigger.UpdateTrigger(timeQuest.Trigger);
        }


        public override void CopyParams(Quest oldQuest)
        {
            base.CopyParams(oldQuest);
            var oldLongQuest = (LongTimeQuest) oldQuest;
            // The old quest's Trigger object is reused by reference, so both quests hold the same
            // trigger instance afterwards.
            Trigger = oldLongQuest.Trigger;
        }


        public bool IsFacebookRelatedQuest()
        {
            // True only for the ConnectFacebook category.
            return Category == LongTimeQuestCategory.ConnectFacebook;
        }
    }
}
