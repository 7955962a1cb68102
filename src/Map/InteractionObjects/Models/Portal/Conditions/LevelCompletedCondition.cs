/*
 * Portal condition met when the map house whose id equals LevelId exists and is opened.
 */
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Enums;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models.Portal.Conditions
{
    [System.Serializable]
    public class LevelCompletedCondition : AbstractPortalStateCondition
    {
        [SerializeField] int _levelId;

        public override PortalStateConditionType PortalStateConditionType => PortalStateConditionType.LevelCompleted;
        public int LevelId
        {
            get { return _levelId; }
            set { _levelId = value; }
        }

        public override bool IsSatisfied()
        {
            // Evaluated fresh on every call; an unknown id returns false instead of failing.
            var house = MapManager.GetHouseById(LevelId);
            return house != null && house.IsOpened();
        }
    }
}
