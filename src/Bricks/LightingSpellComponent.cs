/*
 * Plays one brick's part of a chained lightning effect. After its own delay, and once the level is
 * unpaused and in the Game phase, it shows the particles, plays the FMOD sound and adds its game
 * object to the shared path list. The last element in a chain then raises
 * OnLastChainElementActivated with its group id.
 */
using System.Collections;
using System.Collections.Generic;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Bricks
{
    public class LightingSpellComponent : MonoBehaviour
    {
        [SerializeField] private Transform _particleEffects;

        [SerializeField] [FMODUnity.EventRef] private string _lightingEffect = "event:/Spells/combo_lighting";

        private List<GameObject> _pathList = new List<GameObject>();

        private LightingSpell    _lightingSpell;
        private float            _delay;
        private bool             _isLastInChain;
        private int              _groupId;
        private Brick            _brick;

        public QAction<int> OnLastChainElementActivated = new QAction<int>();

        public Brick Brick => _brick;

        public void Init(LightingSpell lightingSpell, float delay, bool isLastInChain, int groupId, Brick brick)
        {
            _lightingSpell = lightingSpell;
            _delay = delay;
            _isLastInChain = isLastInChain;
            _groupId = groupId;
            _brick = brick;
        }

        public void Run(List<GameObject> pathList)
        {
            // The list is held by reference, so every element given the same list adds to one
            // common list.
            _pathList = pathList;
            StartCoroutine(PlayEffect());
        }

        private IEnumerator PlayEffect()
        {
            _particleEffects.gameObject.SetActive(false);
            yield return new WaitForSeconds(_delay);

            // Waits frame by frame after the delay, so the effect fires later than the delay while
            // the game is paused.
            while (_lightingSpell.Level.Paused ||
                _lightingSpell.Level.LevelPhase != LevelPhase.Game)
            {
                yield return null;
            }

            _particleEffects.gameObject.SetActive(true);
            FMODUnity.RuntimeManager.PlayOneShot(_lightingEffect);

            _pathList.Add(gameObject);
            if (_isLastInChain)
            {
                OnLastChainElementActivated.Invoke(_groupId);
            }
        }
    }
}
