/*
 * Effect object spawned by SuperHitSkill. On Start it shuffles its mesh renderers, gives each one
 * the material at the same index in _items2, and fires the Animator's Activate trigger.
 * OnAnimationEnd destroys the whole object.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Welvalin.Bricks.BrickSkills
{
    [RequireComponent(typeof(Animator))]
    public class SuperHit : MonoBehaviour
    {
        private const string ActivateTrigger = "Activate";

#pragma warning disable 0649
        [SerializeField]
        private Material[] _items2;

        [SerializeField]
        private MeshRenderer[] _items;
#pragma warning restore 0649

        private Animator _animator;
        private Animator Animator
        {
            get { return _animator ?? (_animator = GetComponent<Animator>()); }
        }

        private bool _isDestroy;

        private void Start()
        {
            var rnd = new System.Random(DateTime.Now.Millisecond);

            // Shuffling the renderers while keeping the material order fixed gives a random
            // pairing of materials to meshes each time.
            _items = _items.OrderBy(x => rnd.Next()).ToArray();
            // _items2 needs at least as many entries as _items, since materials are taken by
            // matching index.
            for (var i = 0; i < _items.Length; i++)
            {
                _items[i].material = _items2[i];
            }

            Animator.SetTrigger(ActivateTrigger);
        }

        private void Update()
        {
            if (_isDestroy)
            {
                Destroy(gameObject);
            }
        }

        public void OnAnimationEnd()
        {
            Destroy(gameObject);
        }
    }
}
