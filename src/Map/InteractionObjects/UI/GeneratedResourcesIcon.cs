using FMODUnity;
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class GeneratedResourcesIcon : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _resourceImage;
        [SerializeField] private GameObject _fullStorage;

        private FarmObject _farm;

        public void Init(FarmController controller, FarmObject farm)
        {
            _farm = farm;
            _resourceImage.sprite = SpriteManager.Instance.LoadSprite(farm.GetSettings().ResourceType);
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(PanelBase.ButtonClickEvent);
                controller.CollectResources();
            });
        }

        public void UpdateView()
        {
            _fullStorage.SetActive(_farm.IsFull());
        }
    }
}
