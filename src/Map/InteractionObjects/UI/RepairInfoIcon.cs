using FMODUnity;
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class RepairInfoIcon : MonoBehaviour
    {
        [SerializeField] private Button _button;

        public void Init(InteractionObjectBaseController controller)
        {
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(PanelBase.ButtonClickEvent);
                controller.OpenRepairModal();
            });
        }
    }
}
