/*
 * Defines the abstract quest model and its per-level progress records, with two JSON forms: a full
 * form carrying fixture data (id, release flag, sort order, name, description, type, rewards,
 * levels) and a smaller progress form carrying only the id, state and level completion. Subclasses
 * supply progress reporting, navigation, the sprite name and listener binding, and may override
 * the level hooks, whose base versions decline. Assigning QuestState through the property enqueues
 * a QuestStartedMessage or QuestCompleteMessage on the messaging system singleton.
 * ParseJsonProgress, UpdateQuest and CopyParams write the state field directly and enqueue
 * nothing. QuestLevel stores one level id with its completion flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Balls.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Quests.Enums;
using Welvalin.Quests.Rewards;
using UnityEngine;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Arkanoid;
using Welvalin.Shared.Utils;

namespace Welvalin.Quests
{
    [Serializable]
    public abstract class Quest
    {
        /// <summary>
        /// Keys shared by ToJson, ParseJson and ProgressToJson; StateKey and LevelsListKey are
        /// protected so subclasses can read and write the same fields.
        /// </summary>
        private const string IdKey = "Id";
        private const string IsReleasedKey = "IsReleased";
        private const string SortIdKey = "SortId";
        private const string NameKey = "Name";
        private const string DescriptionKey = "Description";
        private const string QuestTypeKye = "QuestType";
        protected const string StateKey = "State";
        private const string RewardsKey = "Rewards";
        protected const string LevelsListKey = "LevelsList";

        private Guid _id;
        private QuestType _type;
        private bool _isReleased;
        private int _sortId;
        private string _name;
        private string _description;

        protected QuestState _state;

        public abstract bool GetQuestProgressState(out float value, out float maxValue);

        public abstract void GoToTarget();

        public abstract void GoToTarget(EpisodeSceneController episode);

        public abstract string GetQuestSpriteName();

        /// <summary>
        /// Starts as an empty delegate so it can be invoked without a null check; nothing in this
        /// class invokes it.
        /// </summary>
        public Action OnProgressChanged = () => { };

        public abstract void BindListener();

        private List<QuestRewardBase> _rewards = new List<QuestRewardBase>();

        /// <summary>
        /// ParseJson replaces this list with a new one, so code still holding the old list
        /// reference does not see the parsed levels.
        /// </summary>
        public List<QuestLevel> LevelsList = new List<QuestLevel>();

        /// <summary>
        /// Состояние квеста.
        /// </summary>
        public QuestState QuestState
        {
            get
            {
                return _state;
            }
            set 
            {
                // The field is assigned before the switch, so a value outside the enum is still
                // stored before the exception is thrown. Only Started and Finished enqueue a
                // message, carrying SortId and Type, and assigning the same state again enqueues
                // it again.
                _state = value;
                switch (_state)
                {
                    case QuestState.Pending:
                        break;
                    case QuestState.Started:
                        MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new QuestStartedMessage(SortId, Type));
                        break;
                    case QuestState.Watched:
                    case QuestState.Opening:
                        break;
                    case QuestState.Finished:
                        MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new QuestCompleteMessage(SortId, Type));
                        break;
                    case QuestState.Closed:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public String Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Наименование квеста.
        /// </summary>
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Порядковый номер квеста из фикстур.
        /// </summary>
        public int SortId
        {
            get { return _sortId; }
            set { _sortId = value; }
        }

        /// <summary>
        /// Квест выпущен в релиз.
        /// </summary>
        public bool IsReleased
        {
            get { return _isReleased; }
            set { _isReleased = value; }
        }

        /// <summary>
        /// GUID из фикстур.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Тип из фикстур.
        /// </summary>
        public QuestType Type
        {
            get { return _type; }
            // Only subclasses can set the type; IsEqual in this class compares quests by this
            // value alone.
            protected set { _type = value; }
        }

        /// <summary>
        /// Способы вознаграждения для квеста.
        /// </summary>
        public virtual List<QuestRewardBase> Rewards
        {
            get { return _rewards; }
            set { _rewards = value; }
        }

        /// <summary>
        /// Сериализация квеста полностью.
        /// </summary>
        public virtual JSONObject ToJson()
        {
            var @object = new JSONObject();
            // BitConverter.ToString writes the 16 GUID bytes as uppercase hex pairs joined by
            // dashes, 47 characters in all; ParseJson reads back exactly this format.
            @object.AddField(IdKey, BitConverter.ToString(_id.ToByteArray()));
            @object.AddField(IsReleasedKey, _isReleased);
            @object.AddField(SortIdKey, _sortId);
            @object.AddField(NameKey, _name);
            @object.AddField(DescriptionKey, Description);
            @object.AddField(QuestTypeKye, (int)_type);
            var array = new JSONObject(JSONObject.Type.ARRAY);
            _rewards.ForEach(r => { array.Add(r.ToJson());});
            @object.AddField(RewardsKey, array);
            var levelsList = new JSONObject(JSONObject.Type.ARRAY);
            for (int i = 0; i < LevelsList.Count; i++)
            {
                levelsList.Add(LevelsList[i].ToJson());
            }
            @object.AddField(LevelsListKey, levelsList);

            return @object;
        }

        /// <summary>
        /// Десериализация полей квеста.
        /// </summary>
        protected virtual void ParseJson(JSONObject jsonObject)
        {
            // Recovers the byte count from the dashed hex string: 47 characters give (47 + 1) / 3
            // = 16 bytes. Byte i is the two hex digits starting at index 3 * i, which steps over
            // each dash.
            var questGuidLenth = (jsonObject[IdKey].str.Length + 1) / 3;
            var questGuidBytes = new byte[questGuidLenth];
            for (int i = 0; i < questGuidLenth; i++)
            {
                questGuidBytes[i] =
                    Convert.ToByte(jsonObject[IdKey].str.Substring(3 * i, 2), 16);
            }
            // new Guid(byte[]) accepts only 16 bytes and throws ArgumentException for any other
            // length, for example when the id string is empty and the count computes to 0.
            _id = new Guid(questGuidBytes);
            _isReleased = jsonObject[IsReleasedKey].b;
            _sortId = (int)jsonObject[SortIdKey].i;
            _name = jsonObject[NameKey].str;
            Description = jsonObject[DescriptionKey].str;
            _type = (QuestType)(int)jsonObject[QuestTypeKye].i;
            var rewards = jsonObject[RewardsKey];
            // Parsed rewards are appended to the existing list rather than replacing it.
            // QuestRewardBase.RewardFromJson chooses the concrete reward type for each entry.
            rewards.list.ForEach(j => { _rewards.Add(QuestRewardBase.RewardFromJson(j));});
            LevelsList = QuestLevel.ListFromJson(jsonObject[LevelsListKey]);
        }

        /// <summary>
        /// Сериализация изменяемых полей.
        /// </summary>
        public virtual JSONObject ProgressToJson()
        {
            var @object = new JSONObject();
            @object.AddField(IdKey, BitConverter.ToString(_id.ToByteArray()));
            // The state is stored as its integer enum value; ParseJsonProgress casts it back.
            @object.AddField(StateKey, (int)_state);
            var levelsList = new JSONObject(JSONObject.Type.ARRAY);
            LevelsList.ForEach(l => levelsList.Add(l.ToJson()));
            @object.AddField(LevelsListKey, levelsList);
            return @object;
        }

        /// <summary>
        /// Десериализация изменяемых полей.
        /// </summary>
        public virtual void ParseJsonProgress(JSONObject jsonObject)
        {
            // The field is written directly, so loading progress enqueues no started or completed
            // message.
            _state = (QuestState)(int)jsonObject[StateKey].i;
            var levelsList = QuestLevel.ListFromJson(jsonObject[LevelsListKey]);
            // Only levels already present in the fixture list are updated. Saved levels with no
            // matching LevelId are ignored, and fixture levels missing from the save keep their
            // current flag. Only the completion flag is copied.
            foreach (var level in LevelsList)
            {
                var quest = levelsList.FirstOrDefault(x => x.LevelId == level.LevelId);
                if(quest == null) continue;
                level.IsComplete = quest.IsComplete;
            }
        }

        /// <summary>
        /// Перенос всех параметров из другого квеста в текущий.
        /// </summary>
        public virtual void CopyParams(Quest oldQuest)
        {
            // Copies the fixture fields, the state and the reward list reference, so both quests
            // then share one reward list. LevelsList is not copied.
            _id = oldQuest._id;
            _type = oldQuest._type;
            _isReleased = oldQuest._isReleased;
            _sortId = oldQuest._sortId;
            _name = oldQuest._name;
            Description = oldQuest.Description;
            _state = oldQuest._state;
            _rewards = oldQuest._rewards;
        }

        /// <summary>
        /// Проверка на идентичность квеста.
        /// </summary>
        /// <param name="quest">квест для проверки.</param>
        public virtual bool IsEqual(Quest quest)
        {
            // In this base version, any two quests of the same QuestType match. The managers use
            // it to find the live quest for a saved or active one.
            return _type == quest._type;
        }

        /// <summary>
        /// Обновление состояния квеста.
        /// </summary>
        public virtual void UpdateQuest(Quest quest)
        {
            // Takes only the state from the other quest and writes the field directly, so no
            // message is enqueued.
            _state = quest._state;
        }

        /// <summary>
        /// Проверка квеста для уровня.
        /// </summary>
        /// <param name="levelId">Номер уровня.</param>
        /// <param name="balls">Кэтегории шаров для квеста.</param>
        /// <param name="lockedSlots">Блокированые слоты.</param>
        public virtual bool CheckQuestForLevel(int levelId, out BallCategory[] balls, out bool[] lockedSlots)
        {
            // Base quests never apply to a level: both outputs are null and the result is false.
            balls = null;
            lockedSlots = null;
            return false;
        }

        /// <summary>
        /// Содержит ли квест переданные уровни.
        /// </summary>
        public virtual bool ContainsLevels(List<int> levelIds, out int[] lockedLevels)
        {
            // QuestManager reads lockedLevels only when this returns true, so the null set here is
            // never read there.
            lockedLevels = null;
            return false;
        }

        /// <summary>
        /// Настройка уровня для квеста.
        /// </summary>
        public virtual bool InitLevel(Arkanoid.Level level)
        {
            // Returning true makes QuestManager.InitLevel stop offering the level to later active
            // quests.
            return false;
        }

        /// <summary>
        /// Завершение квеста по кнопке в окне квеста.
        /// </summary>
        public virtual void Complete()
        {
            // Closed enqueues no message. LongTimeQuestsManager skips closed quests when it
            // refills the active list.
            QuestState = QuestState.Closed;
        }

        /// <summary>
        /// Текст описания квеста.
        /// </summary>
        public virtual string GetDescriptionText()
        {
            // Description is used as a localization term under the Quests prefix, so a Description
            // of "Collect" is looked up as "Quests/Collect".
            return I2.Loc.ScriptLocalization.Get("Quests/" + Description);
        }

        /// <summary>
        /// When this returns true, LongTimeQuestsManager moves a pending, triggered quest straight
        /// to Finished; the base version always returns false.
        /// </summary>
        public virtual bool IsCanBeAutofinished() { return false; }
    }

    [Serializable]
    public class QuestLevel
    {
        private const string LevelIdKey = "LevelId";
        private const string IsCompletedKey = "IsComplete";

        public int LevelId;
        private bool _isComplete;

        public bool IsComplete
        {
            get { return _isComplete; }
            set { _isComplete = value; }
        }

        public JSONObject ToJson()
        {
            var jsonObject = new JSONObject();
            jsonObject.AddField(LevelIdKey, LevelId);
            jsonObject.AddField(IsCompletedKey, IsComplete);
            return jsonObject;
        }

        public void FromJson(JSONObject @object)
        {
            LevelId = (int) @object[LevelIdKey].i;
            _isComplete = @object[IsCompletedKey].b;
        }

        /// <summary>
        /// Builds new QuestLevel objects from the array elements in order; an empty array gives an
        /// empty list.
        /// </summary>
        public static List<QuestLevel> ListFromJson(JSONObject @object)
        {
            var list = new List<QuestLevel>();
            var jsonList = @object.list; 
            for (int i = 0; i < jsonList.Count; i++)
            {
                var level = new QuestLevel();
                level.FromJson(jsonList[i]);
                list.Add(level);
            }
            return list;
        }
    }
}
