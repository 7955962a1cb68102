using System.Collections;
using UnityEngine;

namespace Welvalin.App.Server.Teldevel.Heplers
{
    public class CoroutineWithData
    {
        public Coroutine Coroutine { get; private set; }
        public object Result;
        private readonly IEnumerator _target;
        
        public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
        {
            _target = target;
            Coroutine = owner.StartCoroutine(Run());
        }

        private IEnumerator Run()
        {
            while (_target.MoveNext())
            {
                Result = _target.Current;
                yield return Result;
            }
        }
    }
}
