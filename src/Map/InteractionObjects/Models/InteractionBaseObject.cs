/*
 * Common state for map interaction objects: settings, a Status of Disabled, Damaged or Working,
 * and a status-change callback. Subclasses implement the status changes and the creation of save
 * data. Once they reach Working they call the base SetWorking, which queues a build message after
 * BuildEventDelay and reports the repair to analytics by alias.
 */
using System;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Utils;

namespace Welvalin.Map.InteractionObjects.Models
{
    public abstract class InteractionBaseObject : IInteractionObject
    {
        public InteractionObjectBaseData Settings;
        public InteractionObjectStatus Status;

        /// <summary>
        /// Defaults to an empty handler, so subclasses can call it without a null check.
        /// </summary>
        public System.Action<InteractionObjectStatus> OnStatusChanged = a => { };
        
        protected InteractionBaseObject()
        {
        }

        /// <summary>
        /// The delay passed to the message queue with the build message.
        /// </summary>
        public float BuildEventDelay { get; set; }

        public abstract bool ShouldRecalculateLevelStatusesAfterBuilding { get; }
        
        public abstract InteractionObjectBaseSaveData CreateSaveData();

        /// <summary>
        /// Sends notifications only; it does not change Status, so overrides set Working before
        /// calling it.
        /// </summary>
        public virtual void SetWorking()
        {
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new InteractiveObjectBuildedMessage(Settings.Alias),
                BuildEventDelay);
            
            MonoSingleton<DevToDevController>.Instance.SendMge_ObjectRepaired(Settings.Alias);
        }

        public abstract void SetDamaged();

        public bool IsWorking()
        {
            return Status == InteractionObjectStatus.Working;
        }

        public bool IsDisabled()
        {
            return Status == InteractionObjectStatus.Disabled;
        }

        public bool IsDamaged()
        {
            return Status == InteractionObjectStatus.Damaged;
        }
    }
}
