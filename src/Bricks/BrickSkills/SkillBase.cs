/*
 * Base for king-brick skills. Subclasses wire themselves to the king in Init, begin in Activate,
 * and report progress through the OnStart, OnWaitNext and OnEnd actions by way of the protected
 * raise helpers. Transform caches this component's transform on first access.
 */
using Welvalin.Bricks.King;
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Bricks.BrickSkills
{
    public abstract class SkillBase : MonoBehaviour
    {
        public QAction OnStart = new QAction();
        public QAction OnWaitNext = new QAction();
        public QAction OnEnd = new QAction();

        private Transform _transform;

        protected Transform Transform
        {
            get { return _transform ?? (_transform = transform); }
        }

        public abstract void Init(KingBrick king);
        public abstract void Activate();

        protected void OnStartEvent()
        {
            OnStart.Invoke();
        }

        protected void OnWaitNextEvent()
        {
            OnWaitNext.Invoke();
        }

        protected void OnEndEvent()
        {
            OnEnd.Invoke();
        }
    }
}
