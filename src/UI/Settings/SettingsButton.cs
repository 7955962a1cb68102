/*
 * Opens the settings modal: on click it plays the press sound, fetches the settings panel from
 * PanelsManager, runs its Init and then shows it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Settings
{
    using FMODUnity;
    using Shared.Scripts.Enums;
    using PanelsManager = global::Shared.Scripts.Panels.PanelsManager;

    public class SettingsButton : MonoBehaviour
    {
        [SerializeField] private Button _button;

        private void OnEnable()
        {
            // Clearing first keeps one handler per button across repeated enables.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot("event:/UI/button_press");
                SettingsModal panel = (SettingsModal)PanelsManager.Instance.GetPanel(ModalPanelType.Settings);
                panel.Init();
                PanelsManager.Instance.ShowPanel(panel);
            });
        }
    }
}
