/*
 * A modal listing world entries; Show fetches the shared panel, initializes it and displays it.
 */
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI.Worlds
{
    public class WorldsModal : ModalPanel
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private WorldsModalItem[] _items;

        public static WorldsModal Show()
        {
            var modal = (WorldsModal)MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.GetPanel(ModalPanelType.Worlds);
            modal.Init();
            MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(modal);

            return modal;
        }

        /// <summary>
        /// Rewires the close button and refreshes every item's lock state and click handler each
        /// time the modal is shown.
        /// </summary>
        public void Init()
        {
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnClose);

            foreach (var item in _items)
            {
                item.Init();
            }
        }
    }
}
