/*
 * Fires once when a quest with the configured id and type starts, then unsubscribes. It follows
 * the same pattern as quest completion but listens for QuestStarted messages, and its Type tag is
 * QuestStarting.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Quests.Enums;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers {
	public sealed class QuestStartedTrigger : Trigger {
		private const string QuestIdKey = "QuestId";
		private const string QuestTypeKey = "QuestType";
		public int QuestId;
		public QuestType QuestType;

		public QuestStartedTrigger() {
			Type = TriggerType.QuestStarting;
		}

		public override JSONObject ToJson() {
			var jsonObject = base.ToJson();
			jsonObject.AddField(QuestIdKey, QuestId);
			jsonObject.AddField(QuestTypeKey, (int) QuestType);
			return jsonObject;
		}

		protected override void FromJson(JSONObject @object) {
			base.FromJson(@object);
			QuestId = (int) @object[QuestIdKey].i;
			QuestType = (QuestType) (int) @object[QuestTypeKey].i;
		}

		public override void BindListener() {
			// The base IsTriggered setter also calls this on every assignment.
			MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.QuestStarted, HandleQuestStartedMessage, ListenerPriority.HighLevel);
		}

		private bool HandleQuestStartedMessage(IMessage msg) {
			if (IsTriggered) {
				return false;
			}

			// The cast assumes that only QuestStarted messages reach this handler, as bound in
			// BindListener.
			var message = (QuestStartedMessage) msg;

			if (message.QuestType == QuestType && message.QuestId == QuestId) {
				IsTriggered = true;
				// The removal follows the assignment because the setter has just called
				// BindListener again.
				MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.QuestStarted, HandleQuestStartedMessage, ListenerPriority.HighLevel);
			}
			return false;
		}
	}
}
