using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Welvalin.Host.Scenes;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Map.InteractionObjects.UI.Worlds;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.UI;
using Welvalin.UI.Facebook;
using Welvalin.UI.ResourceInfoPopup;
using Welvalin.UI.Settings;
using Welvalin.UI.Share;
using Welvalin.UI.Shop;
using Welvalin.UI.StartLevelPopUp;
using PanelsManager = Shared.Scripts.Panels.PanelsManager;
using PopUpPanelType = Shared.Enums.PopUpPanelType;
using static Welvalin.Host.Wiring;

namespace Welvalin.Host
{
    // The PanelsManager's panels: every ModalPanel / PopUpPanel of src that the code asks for by its type.
    public static class Panels
    {
        public static readonly Dictionary<Type, ModalPanelType> Modals = new Dictionary<Type, ModalPanelType>
        {
            [typeof(BuyFireBuffModal)] = ModalPanelType.BuyFireBuffModal,
            [typeof(ChestPopup)] = ModalPanelType.ChestPopup,
            [typeof(CompletedAcievementPanel)] = ModalPanelType.CompletedAcievementPanel,
            [typeof(ExitModal)] = ModalPanelType.ExitModal,
            [typeof(FacebookConnectModal)] = ModalPanelType.FacebookConnect,
            [typeof(RepairInteractionObjectModal)] = ModalPanelType.InteractionObjects_RepaireModalPanel,
            [typeof(NotEnoughConsumableModal)] = ModalPanelType.MapEpisodesScene_NotEnoughBuildConsumableModalPanel,
            [typeof(NewStartLevelPopup)] = ModalPanelType.NewStartLevelPopup,
            [typeof(NewWorldPanel)] = ModalPanelType.NewWorldPanel,
            [typeof(NoEnergyToStartModal)] = ModalPanelType.NoEnergy,
            [typeof(NotEnoughResourcesModal)] = ModalPanelType.NotEnoughResources,
            [typeof(SettingsModal)] = ModalPanelType.Settings,
            [typeof(ShopPanel)] = ModalPanelType.ShopPanel,
            [typeof(StartLevelModal)] = ModalPanelType.StartLevelModal,
            [typeof(TooDifficultPopup)] = ModalPanelType.TooDifficultPopup,
            [typeof(WorldsModal)] = ModalPanelType.Worlds
        };

        public static readonly Dictionary<Type, PopUpPanelType> PopUps = new Dictionary<Type, PopUpPanelType>
        {
            [typeof(DummyPopUpPanel)] = PopUpPanelType.DummyPanel,
            [typeof(EnergyPopupPanel)] = PopUpPanelType.Energy
        };

        // Wiring a panel needs beyond placeholders, by panel type.
        public static readonly Dictionary<Type, Action<PanelBase>> Extra = new Dictionary<Type, Action<PanelBase>>
        {
            [typeof(DummyPopUpPanel)] = p =>
            {
                p.GetComponent<Animator>().runtimeAnimatorController = null;
                Set(p, "_closeOnFingerDown", true);
                Set(p, "_containers", new[] { DummyPopupPanelStyle.Big, DummyPopupPanelStyle.Small }.Select(style => Container(p.transform, style)).ToArray());
            },
            [typeof(WorldsModal)] = p => Set(p, "_items", Enumerable.Range(1, MapSceneBuilder.Episodes).Select(episode => Make<WorldsModalItem>("Episode" + episode, p.transform, item =>
            {
                Set(item, "_modal", p);
                Set(item, "_episodeId", episode);
            })).ToArray())
        };

        // A scene's PanelsManager with these panels.
        public static PanelsManager Build(Canvas canvas, Dictionary<Type, ModalPanelType> modals, Dictionary<Type, PopUpPanelType> popUps = null)
        {
            var modalPanels = modals.Select(p => (ModalPanel)Panel(p.Key, canvas.transform, panel => Set(panel, "_modalPanelType", p.Value))).ToArray();
            var popUpPanels = popUps?.Select(p => (PopUpPanel)Panel(p.Key, canvas.transform, panel => Set(panel, "_popUpPanelType", p.Value))).ToArray() ?? new PopUpPanel[0];
            return Add<PanelsManager>(canvas.gameObject, m =>
            {
                Set(m, "_modalPanels", modalPanels);
                Set(m, "_popUpPanels", popUpPanels);
                Set(m, "_touchBlocker", Node("TouchBlocker", canvas.transform, null, false).transform);
                m.UiCanvas = canvas;
            });
        }

        public static PanelBase Panel(Type type, Transform parent, Action<PanelBase> set = null)
        {
            var go = Node(type.Name, parent, null, false);
            Clips(go, PanelController);
            var panel = (PanelBase)go.AddComponent(type);
            set?.Invoke(panel);
            if (Extra.TryGetValue(type, out var extra))
            {
                extra(panel);
            }
            Fill(panel);
            return panel;
        }

        private static DummyPopUpPanel.DummyPopupPanelContainer Container(Transform panel, DummyPopupPanelStyle style)
        {
            var rect = (RectTransform)Node(style.ToString(), panel).transform;
            return new DummyPopUpPanel.DummyPopupPanelContainer { Style = style, RectTransform = rect, Text = Text("text", rect) };
        }
    }
}
