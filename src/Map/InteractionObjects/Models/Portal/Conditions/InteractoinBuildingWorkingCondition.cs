/*
 * Portal condition met when the interaction object with the configured alias exists on the map and
 * reports that it is working.
 */
using Welvalin.Map.InteractionObjects.Enums;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models.Portal.Conditions
{
    [System.Serializable]
    public class InteractoinBuildingWorkingCondition : AbstractPortalStateCondition
    {
        [SerializeField]
        InteractionObjectAlias _objectAlias;

        public InteractionObjectAlias ObjectAlias
        {
            get { return _objectAlias; }
            set { _objectAlias = value; }
        }

        public override PortalStateConditionType PortalStateConditionType => PortalStateConditionType.InteractionBuildingWorking;
        public override bool IsSatisfied()
        {
            // Looked up on each call, so the result follows the object's current status; a missing
            // object counts as unmet rather than throwing.
            var obj = MapManager.GetInteractionObjectByAlias(ObjectAlias);
            return obj != null && obj.IsWorking();
        }
    }
}
