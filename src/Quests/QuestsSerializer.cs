/*
 * Holds the small, middle and long quest lists and converts them to and from JSON under three
 * fixed keys. The JSON constructor builds the quest definitions, and GetJsonObject writes them
 * back. Progress is handled separately. GetJsonObjectProgress reads the live lists from
 * QuestController's QuestManager, not this object's lists, and writes only quests that are not
 * Locked. OverwriteQuestsProgress applies such a progress object to this object's lists by
 * matching the Guid Id. GetQuestByGuid searches all three lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Quests.Behaviour;
using Welvalin.Quests.Enums;
using Welvalin.Quests.LongTimeQuests;
using Welvalin.Quests.MiddleTimeQuests;
using Welvalin.Quests.SmallTimeQuests;
using Welvalin.Services;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Shared.Utils;

namespace Welvalin.Quests
{
	[Serializable]
	public class QuestsSerializer
	{
		/// <summary>
		/// The same keys are used for the definition JSON and the progress JSON, so either object
		/// can be read with the same lookups.
		/// </summary>
		private const string SmallTimeQuestsKey = "SmallTimeQuests";
		private const string MiddleTimeQuestsKey = "MiddleTimeQuests";
		private const string LongTimeQuestsKey = "LongTimeQuests";

		public List<SmallTimeQuest> SmallTimeQuests;
		public List<MiddleTimeQuest> MiddleTimeQuests;
		public List<LongTimeQuest> LongTimeQuests;

		public QuestsSerializer()
		{
			SmallTimeQuests = new List<SmallTimeQuest>();
			MiddleTimeQuests = new List<MiddleTimeQuest>();
			LongTimeQuests = new List<LongTimeQuest>();
		}

		/// <summary>
		/// An empty object leaves three empty lists. Within a category, a missing key or a value
		/// that is not an array is skipped, and any entry for which FromJson returns null is
		/// dropped.
		/// </summary>
		public QuestsSerializer( JSONObject @object )
		{
			SmallTimeQuests = new List<SmallTimeQuest>();
			MiddleTimeQuests = new List<MiddleTimeQuest>();
			LongTimeQuests = new List<LongTimeQuest>();
			if( @object.Count <= 0 ) {
				return;
			}

			JSONObject smallTimeQuests = @object[SmallTimeQuestsKey];
			if( smallTimeQuests != null && smallTimeQuests.IsArray) {
				foreach( JSONObject smallTimeQuest in smallTimeQuests.list ) {
					SmallTimeQuest q = SmallTimeQuest.FromJson(smallTimeQuest);
					if( q != null ) {
						SmallTimeQuests.Add(q);
					}
				}
			}
			JSONObject middleTimeQuests = @object[MiddleTimeQuestsKey];
			if( middleTimeQuests != null && middleTimeQuests.IsArray) {
				foreach( JSONObject middleTimeQuest in middleTimeQuests.list ) {
					MiddleTimeQuest quest = MiddleTimeQuest.FromJson(middleTimeQuest);
					if(quest != null) {
						MiddleTimeQuests.Add( quest );
					}
				}
			}
			JSONObject longTimeQuests = @object[LongTimeQuestsKey];
			if( longTimeQuests != null && longTimeQuests.IsArray) {
				foreach( JSONObject longTimeQuest in longTimeQuests.list ) {
					LongTimeQuest q = LongTimeQuest.FromJson(longTimeQuest);
					if( q != null ) {
						// Long quests flagged as Facebook-related are dropped while the Facebook
						// service is unavailable. They are then absent from this object's lists,
						// its saved JSON and GetQuestByGuid.
						if( q.IsFacebookRelatedQuest() && !FacebookService.Instance.IsAvailable() ) {
							continue;
						}
						LongTimeQuests.Add(q);
					}
				}
			}
		}

		/// <summary>
		/// All three keys are always written, even when a list is empty, and quests keep their list
		/// order.
		/// </summary>
		public JSONObject GetJsonObject()
		{
			JSONObject mainObj = new JSONObject();
			JSONObject smallObj = new JSONObject();
			foreach( SmallTimeQuest q in SmallTimeQuests ) {
				smallObj.Add( q.ToJson() );
			}
			JSONObject middleObj = new JSONObject();
			foreach( MiddleTimeQuest q in MiddleTimeQuests ) {
				middleObj.Add( q.ToJson() );
			}
			JSONObject longObj = new JSONObject();
			foreach( LongTimeQuest q in LongTimeQuests ) {
				longObj.Add( q.ToJson() );
			}
			mainObj.AddField(SmallTimeQuestsKey, smallObj);
			mainObj.AddField(MiddleTimeQuestsKey, middleObj);
			mainObj.AddField(LongTimeQuestsKey, longObj);

			return mainObj;
		}

		/// <summary>
		/// Locked quests are left out, so on load they have no progress entry and keep whatever
		/// state their definition gives them.
		/// </summary>
		public JSONObject GetJsonObjectProgress()
		{
			JSONObject mainObj = new JSONObject();
			JSONObject smallObj = new JSONObject();
			foreach( SmallTimeQuest q in QuestController.Instance.QuestManager.SmallTimeQuests.Where(
					q => q.QuestState != QuestState.Locked ) ) {
				smallObj.Add( q.ProgressToJson() );
			}
			JSONObject middleObj = new JSONObject();
			foreach( MiddleTimeQuest q in QuestController.Instance.QuestManager.MiddleTimeQuests.Where(
					q => q.QuestState != QuestState.Locked ) ) {
				middleObj.Add( q.ProgressToJson() );
			}
			JSONObject longObj = new JSONObject();
			foreach( LongTimeQuest q in QuestController.Instance.QuestManager.LongTimeQuests.Where(
					q => q.QuestState != QuestState.Locked ) ) {
				longObj.Add( q.ProgressToJson() );
			}
			mainObj.AddField(SmallTimeQuestsKey, smallObj);
			mainObj.AddField(MiddleTimeQuestsKey, middleObj);
			mainObj.AddField(LongTimeQuestsKey, longObj);

			return mainObj;
		}
		/// <summary>
		/// Each category is handled only when its key exists and holds an array. Saved entries
		/// whose Id matches no quest in this object are ignored.
		/// </summary>
		public void OverwriteQuestsProgress(JSONObject jsonObject)
		{
			if( jsonObject.HasField(SmallTimeQuestsKey) && jsonObject[SmallTimeQuestsKey].IsArray ) {
				foreach( JSONObject q in jsonObject[SmallTimeQuestsKey].list ) {
					Guid id = PlayerSerialization.GetGuid( q["Id"] );
					SmallTimeQuest quest = SmallTimeQuests.FirstOrDefault( x => x.Id == id );
					if( quest != null ) {
						quest.ParseJsonProgress( q );
					}
				}
			}
			if( jsonObject.HasField( MiddleTimeQuestsKey ) && jsonObject[MiddleTimeQuestsKey].IsArray ) {
				foreach( JSONObject q in jsonObject[MiddleTimeQuestsKey].list ) {
					Guid id = PlayerSerialization.GetGuid( q["Id"] );
					MiddleTimeQuest quest = MiddleTimeQuests.FirstOrDefault( x => x.Id == id );
					if( quest != null ) {
						quest.ParseJsonProgress( q );
					}
				}
				// Middle quests that have no entry in the saved progress get their trigger state
				// set to false. Each quest rescans the whole saved array, so the cost grows with
				// both counts. Small quests get no such step.
				foreach( MiddleTimeQuest quest in MiddleTimeQuests )
				{
					if (!jsonObject[MiddleTimeQuestsKey].list.Any(x => PlayerSerialization.GetGuid(x[ "Id" ]) == quest.Id))
					{
						quest.Trigger.SetTriggerStateFromSave(false);
					}
				}

			}
			if( jsonObject.HasField( LongTimeQuestsKey ) && jsonObject[ LongTimeQuestsKey ].IsArray ) {
				foreach( JSONObject q in jsonObject[LongTimeQuestsKey].list ) {
					Guid id = PlayerSerialization.GetGuid( q[ "Id" ] );
					LongTimeQuest quest = LongTimeQuests.FirstOrDefault( x => x.Id == id );
					if( quest != null ) {
						quest.ParseJsonProgress( q );
					}
				}
				
				// Same reset as for middle quests: long quests missing from the saved progress
				// have their trigger state set to false.
				foreach( LongTimeQuest quest in LongTimeQuests ) {
					if( !jsonObject[ LongTimeQuestsKey ].list.Any( x => PlayerSerialization.GetGuid( x[ "Id" ] ) == quest.Id ) ) {
						quest.Trigger.SetTriggerStateFromSave( false );
					}
				}
			}
		}

		/// <summary>
		/// Searches the small list, then the middle list, then the long list, and returns the first
		/// match, or null if none of them holds the Id.
		/// </summary>
		public Quest GetQuestByGuid(Guid id)
		{
			Quest quest = SmallTimeQuests.FirstOrDefault(x => x.Id == id);
			if( quest == null ) {
				quest = MiddleTimeQuests.FirstOrDefault( x => x.Id == id );
				if(quest == null) {
					quest = LongTimeQuests.FirstOrDefault( x => x.Id == id );
				}
			}

			return quest;
		}
	}
}
