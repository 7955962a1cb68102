using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Welvalin.Tutorial.Interactable
{
    public class InteractableObjectBase : MonoBehaviour
    {
        [SerializeField]
        private int _id;

        private Action _onComplete;

        public int Id => _id;

        public void Init(Action onComplete)
        {
            _onComplete = onComplete;
        }

        [UsedImplicitly]
        public void OnAnimationEnd()
        {
            Complete();
        }

        protected void Complete()
        {
            if (_onComplete == null)
            {
                return;
            }

            var onComplete = _onComplete;
            _onComplete = null;
            onComplete();
        }
    }
}
