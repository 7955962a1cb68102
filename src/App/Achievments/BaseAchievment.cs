/*
 * Base for achievements that re-check a condition whenever one of their listed message types
 * arrives. A subclass fills Messeges in its constructor and implements CheckCondition, which calls
 * CompleteAchievement once the condition holds. Initialize must run after construction. It either
 * marks the achievement done from saved state, or checks once and subscribes only if still
 * pending. Completion enqueues a completion message, unsubscribes, and reports 100 percent
 * progress through Unity's Social API; IsDone turns true only when that report succeeds.
 */
using System.Collections.Generic;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.App.Achievments {
    public abstract class BaseAchievment {

        private const string AchievmentLogKey = "[Achievments]: ";

        public List<MessageType> Messeges { get; private set; }
        public string Id { get; private set; }
        public bool IsDone { get; private set; }

        public abstract void CheckCondition();

        protected BaseAchievment(AchievmentId id) {
            Messeges = new List<MessageType>();
            Id = id.GetId();
        }

        public virtual void Initialize(bool alreadyComplete = false) {
            if (alreadyComplete) {
                IsDone = true;
                return;
            }

            CheckCondition();

            if (IsDone) {
                return;
            }

            Subscribe();
        }

        private void Subscribe() {
            foreach (MessageType mType in Messeges) {
                MessagingSystem.Instance.AddListener(mType, OnEventOccured);
            }

        }

        private void Unsubscribe() {
            foreach (MessageType mType in Messeges) {
                MessagingSystem.Instance.RemoveListener(mType, OnEventOccured);
            }
        }

        private bool OnEventOccured(IMessage message) {
            CheckCondition();
            return false;
        }

        public void CompleteAchievement() {
            // IsDone stays false until the Social callback succeeds, so a call that comes before
            // then, or after a failed report, passes this guard again.
            if (IsDone) {
                Debug.LogError(AchievmentLogKey + "Try to complete completed achievment");
                return;
            }
            Debug.Log(AchievmentLogKey + "Try to unlock: " + Id);
            MessagingSystem.Instance.EnqueueMessage(new AchievmentCompleteMessage(this));
            Unsubscribe();
            Social.ReportProgress(Id, 100, success => {
                if (success) {
                    IsDone = true;
                    Debug.Log(AchievmentLogKey + "Achievment unlock success: " + Id);
                } else {
                    Debug.LogError(AchievmentLogKey + "Achievment unlock failed: " + Id);
                }
            });
        }

        public virtual bool NeedShare() {
            return false;
        }
    }
}
