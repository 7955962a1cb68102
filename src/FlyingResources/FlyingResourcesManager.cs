using System;
using System.Collections;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.FlyingResources
{
    public class FlyingResourcesManager : MonoSingleton<FlyingResourcesManager>
    {
        [SerializeField] private Image _iconPrefab;
        [SerializeField] private Transform _resourcesTarget;
        [SerializeField] private float _flyTime = 0.7f;
        [SerializeField] private float _spawnInterval = 0.05f;
        [SerializeField] private int _maxIconsCount = 10;

        public void Spawn(int count, ResourceType type, Transform from)
        {
            Spawn(count, SpriteManager.Instance.LoadSprite(type), from, _resourcesTarget, null);
        }

        public void Spawn(int count, ResourceType type, RectTransform from, RectTransform to, Action<int> onArrive)
        {
            Spawn(count, SpriteManager.Instance.LoadSprite(type), from, to, onArrive);
        }

        public void Spawn(int count, SpellCategory category, RectTransform from, RectTransform to, Action<int> onArrive)
        {
            Spawn(count, SpriteManager.Instance.LoadSprite(category), from, to, onArrive);
        }

        private void Spawn(int count, Sprite sprite, Transform from, Transform to, Action<int> onArrive)
        {
            var iconsCount = Mathf.Min(count, _maxIconsCount);
            for (var i = 0; i < iconsCount; i++)
            {
                var part = count / iconsCount + (i < count % iconsCount ? 1 : 0);
                StartCoroutine(Fly(sprite, from.position, to, part, i * _spawnInterval, onArrive));
            }
        }

        private IEnumerator Fly(Sprite sprite, Vector3 from, Transform to, int part, float delay, Action<int> onArrive)
        {
            yield return new WaitForSeconds(delay);

            var icon = Instantiate(_iconPrefab, transform);
            icon.sprite = sprite;
            for (var time = 0f; time < _flyTime; time += Time.deltaTime)
            {
                icon.transform.position = Vector3.Lerp(from, to.position, time / _flyTime);
                yield return null;
            }

            Destroy(icon.gameObject);
            onArrive?.Invoke(part);
        }
    }
}
