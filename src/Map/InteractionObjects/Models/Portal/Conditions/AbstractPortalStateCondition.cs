/*
 * Base for portal conditions stored as ScriptableObject assets: each subclass names its condition
 * type and evaluates it on demand through IsSatisfied.
 */
using Welvalin.Map.InteractionObjects.Enums;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models.Portal.Conditions
{
    [System.Serializable]
    public abstract class
        AbstractPortalStateCondition : ScriptableObject
    {
        public abstract PortalStateConditionType PortalStateConditionType { get; }
        public abstract bool IsSatisfied();
    }
}
