/*
 * Drives a portal from a list of state items, each pairing an id and a dialog id with a condition
 * asset. Refresh counts how many conditions currently hold and publishes that count as State
 * through OnStateChanged, while IsWorking requires every condition to hold.
 */
using System;
using System.Linq;
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models.Portal
{
    [System.Serializable]
    public class PortalModel : MonoBehaviour
    {
        public QAction<int> OnStateChanged = new QAction<int>();
        [SerializeField] private PortalStateItem[] _stateItems;

        private int _state;
        public PortalStateItem[] StateItems
        {
            get { return _stateItems; }
            set { _stateItems = value; }
        }

        public int State
        {
            get { return _state; }
            private set
            {
                // Only real changes notify listeners; since _state starts at 0, a first Refresh
                // with nothing satisfied raises no event.
                if(State == value) return;
                _state = value;
                OnStateChanged.Invoke(State);
            }
        }

        public void Refresh()
        {
          // State is a count, not a position: three items with the first and third satisfied give
          // State 2.
          State = StateItems.Count(x => x.Condition.IsSatisfied());
        }

        public PortalStateItem GetStateItemByStateId(int stateId)
        {
            return StateItems.FirstOrDefault(s => s.Id == stateId);
        }
        
        public bool IsWorking()
        {
            // Re-evaluates every condition rather than reading State; an empty array counts as
            // working because All is true on an empty sequence.
            return StateItems.All(s => s.Condition.IsSatisfied());
        }
    }
    [System.Serializable]
    public class PortalStateItem
    {
        [SerializeField]
        private int _id;
        [SerializeField]
        private Enums.PortalStateConditionType _conditionType;
        [SerializeField]
        private Conditions.AbstractPortalStateCondition _condition;
        [SerializeField]
        private int _dialogId;

        #region Properties
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Enums.PortalStateConditionType ConditionType
        {
            get { return _conditionType; }
            set { _conditionType = value; }
        }

        public Conditions.AbstractPortalStateCondition Condition
        {
            get { return _condition; }
            set { _condition = value; }
        }

        public int DialogId
        {
            get { return _dialogId; }
            set { _dialogId = value; }
        }
        #endregion
    }
}
