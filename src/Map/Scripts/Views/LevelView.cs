using System.Collections;
using System.Linq;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.Map.Scripts.Views
{
    public class LevelView : MonoBehaviour
    {
        [SerializeField] private Transform _iconAnchor;
        [SerializeField] private Transform _modelContainer;
        [SerializeField] private HouseConsumableIcon _consumableIconPrefab;
        [SerializeField] private float _animationTime = 1f;

        private HouseModel _houseModel;
        private EpisodeSceneController _episodeSceneController;
        private Transform _model;
        private HouseConsumableIcon _consumableIcon;
        private bool _isCompleteAnimationPlaying;

        public Transform IconAnchorTransform
        {
            get { return _iconAnchor; }
        }

        public Vector3 GetIconAnchorPosition()
        {
            return _iconAnchor.position;
        }

        public void Init(HouseModel houseModel, EpisodeSceneController episodeSceneController)
        {
            _houseModel = houseModel;
            _episodeSceneController = episodeSceneController;
            UpdateStatus();
        }

        public void PlayTapAnimation()
        {
            PlayAnimation(HouseAnimationType.Tap);
        }

        public void TryStartCompleteLevelAnimation()
        {
            if (_isCompleteAnimationPlaying || Game.MapManager.SaveController.SessionLastWinHouseId != _houseModel.Settings.Id)
            {
                return;
            }
            StartCoroutine(CompleteLevelAnimation());
        }

        public void ContinueCompleteLevelAnimation()
        {
            PlayAnimation(HouseAnimationType.Open);
            UpdateStatus();
        }

        public void UpdateConsumableIcon()
        {
            var hasConsumable = _houseModel.Consumable != InteractionObjectConsumable.None;
            if (_consumableIcon == null)
            {
                if (!hasConsumable)
                {
                    return;
                }
                _consumableIcon = Instantiate(_consumableIconPrefab);
            }

            if (hasConsumable)
            {
                _consumableIcon.Init(_houseModel.Consumable, _iconAnchor.position);
            }
            _consumableIcon.gameObject.SetActive(hasConsumable);
        }

        public void EnableModelByStatus()
        {
            var config = _episodeSceneController.EpisodeConfig;
            var prefab = _houseModel.Level == 0
                ? config.BrickLevelPrefabs.FirstOrDefault(p => p.Status == _houseModel.Status)?.Prefab
                : config.HouseLevelPrefabs.FirstOrDefault(p => p.Level == _houseModel.Level)?.Prefab;
            if (_model != null)
            {
                Destroy(_model.gameObject);
            }
            _model = prefab == null ? null : Instantiate(prefab, _modelContainer);
        }

        public void PlayUpgradeEffect(int newLevel)
        {
            PlayAnimation(HouseAnimationType.Upgrade);
        }

        public void UpdateStatus()
        {
            EnableModelByStatus();
            UpdateConsumableIcon();
        }

        private IEnumerator CompleteLevelAnimation()
        {
            _isCompleteAnimationPlaying = true;
            PlayAnimation(HouseAnimationType.Complete);
            yield return new WaitForSeconds(_animationTime);
            EnableModelByStatus();
            GetComponent<LevelController>().ContinueCompleteLevelAnimation();
            Game.MapManager.SaveController.SessionLastWinHouseId = 0;
            _isCompleteAnimationPlaying = false;
        }

        private void PlayAnimation(HouseAnimationType animationType)
        {
            var prefab = _episodeSceneController.GetHouseAnimationPrefabByType(animationType);
            if (prefab == null)
            {
                return;
            }
            var houseAnimation = Instantiate(prefab, transform.position, Quaternion.identity);
            Destroy(houseAnimation.gameObject, _animationTime);
        }
    }
}
