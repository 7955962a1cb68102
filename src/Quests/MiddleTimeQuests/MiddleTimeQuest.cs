/*
 * Base class for middle-time quests, holding a Trigger and a category like the long-time base.
 * Definition fields are written by ToJson and read by ParseJson; the trigger's fired flag is
 * written and read as separate progress data. FromJson reads the category to choose the subclass.
 * UpgradeBuilding is the only category mapped; any other value returns null. Equality requires
 * equal categories, updates refresh the trigger from another quest, and concrete subclasses supply
 * Activate.
 */
namespace Welvalin.Quests.MiddleTimeQuests
{
    using Welvalin.Triggers;

    /// <summary>
    /// Средений квест. 
    /// В квест включен триггер {<see cref="Trigger"/>} 
    /// для активации автоматически
    /// </summary>   
    public abstract class MiddleTimeQuest : Quest
    {
        private const string CategoryKey = "Category";
        private const string TriggerKey = "Trigger";
        /// <summary>
        /// Progress key under which the trigger's fired flag is stored.
        /// </summary>
        private const string IdTriggeredKey = "IsTriggered";
        
        public Trigger Trigger;
        public MiddleTimeQuestCategory Category;

        public MiddleTimeQuest()
        {
            // Default trigger keeps Trigger non-null until ParseJson or CopyParams replaces it.
            Trigger = new BallProducedTrigger();
            Type = Enums.QuestType.MiddleTime;
        }

        public override JSONObject ToJson()
        {
            var data = base.ToJson();
            data.AddField(TriggerKey, Trigger.ToJson());
            data.AddField(CategoryKey, (int) Category);
            return data;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);
            Trigger = Trigger.TriggerFromJson(jsonObject[TriggerKey]);
            Category = (MiddleTimeQuestCategory) (int) jsonObject[CategoryKey].i;
        }

        public override JSONObject ProgressToJson()
        {
            var data = base.ProgressToJson();
            data.AddField(IdTriggeredKey, Trigger.IsTriggered);
            return data;
        }

        public override void ParseJsonProgress(JSONObject jsonObject)
        {
            base.ParseJsonProgress(jsonObject);
            // Applies the saved flag to the current Trigger, so ParseJson must run first for the
            // parsed trigger to receive it.
            Trigger.SetTriggerStateFromSave(jsonObject[IdTriggeredKey].b);
        }

        public static MiddleTimeQuest FromJson(JSONObject @object)
        {
            MiddleTimeQuestCategory cate = (MiddleTimeQuestCategory) (int) @object[CategoryKey].i;
            MiddleTimeQuest result = null;
            switch (cate)
            {
                case MiddleTimeQuestCategory.UpgradeBuilding:
                    result = new UpgradeBuildingQuest();
                    break;
            }

            // Any category without a case returns null before parsing.
            if (result == null) return null;
            result.ParseJson(@object);
            return result;
        }


        public override void UpdateQuest(Quest quest)
        {
            base.UpdateQuest(quest);
            MiddleTimeQuest middleTimeQuest = (MiddleTimeQuest) quest;
            Trigger.UpdateTrigger(middleTimeQuest.Trigger);
        }

        public override void CopyParams(Quest oldQuest)
        {
            base.CopyParams(oldQuest);
            MiddleTimeQuest oldMiddleQuest = (MiddleTimeQuest) oldQuest;
            // Takes the old quest's trigger instance in place of this quest's own, so both quests
            // share it.
            Trigger = oldMiddleQuest.Trigger;
        }

        public override bool IsEqual(Quest quest)
        {
            if (base.IsEqual(quest) == false)
            {
                return false;
            }

            MiddleTimeQuest middleTimeQuest = (MiddleTimeQuest) quest;
            // Equal only if the base check passes and the categories match; subclasses compare
            // further fields on top of this.
            return Category == middleTimeQuest.Category;
        }

        /// <summary>
        /// Each concrete middle-time quest implements this; UpgradeBuildingQuest uses it to
        /// announce its levels and then bind its listeners.
        /// </summary>
        public abstract void Activate();
    }
}
