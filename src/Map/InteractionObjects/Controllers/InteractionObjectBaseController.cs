using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Controllers
{
    public abstract class InteractionObjectBaseController : MonoBehaviour
    {
        [SerializeField] private InteractionObjectAlias _alias;
        [SerializeField] private Transform _iconAnchor;
        [SerializeField] private GameObject _damagedModel;
        [SerializeField] private GameObject _workingModel;

        private EpisodeSceneController _episodeSceneController;
        private RepairInfoIcon _repairInfoIcon;

        public InteractionObjectAlias Alias
        {
            get { return _alias; }
        }

        public Transform IconAnchor
        {
            get { return _iconAnchor; }
        }

        protected InteractionBaseObject Model { get; private set; }

        protected EpisodeSceneController EpisodeSceneController
        {
            get { return _episodeSceneController ?? (_episodeSceneController = FindObjectOfType<EpisodeSceneController>()); }
        }

        protected virtual void OnEnable()
        {
            Model = Game.MapManager.GetInteractionObjectByAlias(_alias);
            Model.OnStatusChanged += OnStatusChanged;
            UpdateView();
        }

        protected virtual void OnDisable()
        {
            Model.OnStatusChanged -= OnStatusChanged;
        }

        public void OpenRepairModal()
        {
            RepairInteractionObjectModal.Show(Model, () => Game.SaveManager.SaveAll());
        }

        protected virtual void UpdateView()
        {
            _damagedModel.SetActive(!Model.IsWorking());
            _workingModel.SetActive(Model.IsWorking());
            if (Model.IsDamaged() && _repairInfoIcon == null)
            {
                _repairInfoIcon = CreateIcon(EpisodeSceneController.EpisodeConfig.RepairInfoIcon);
                _repairInfoIcon.Init(this);
            }

            if (_repairInfoIcon != null)
            {
                _repairInfoIcon.gameObject.SetActive(Model.IsDamaged());
            }
        }

        protected T CreateIcon<T>(T prefab) where T : Component
        {
            var icon = Instantiate(prefab, EpisodeSceneController.WorldSpaceCanvas.transform);
            icon.transform.position = _iconAnchor.position;
            return icon;
        }

        private void OnStatusChanged(InteractionObjectStatus status)
        {
            UpdateView();
        }
    }
}
