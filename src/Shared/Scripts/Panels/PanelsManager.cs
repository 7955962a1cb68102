/*
 * Queues modal and popup panels and shows at most one per frame from Update, and only while no
 * modal is current and no dialog is open. ShowPanel wraps each caller's callback, so when a panel
 * closes the manager first clears its current modal or removes the popup from the active list and
 * only then calls the caller. A queued popup that is already opening, open or closing is resolved
 * through HasSameOpener: a repeat from the same opener closes it, and a different opener restarts
 * it. The manager also runs a touch blocker with a timeout and a single overscreen slot, which
 * counts as a modal when Escape is pressed.
 */
namespace Shared.Scripts.Panels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Welvalin.Balls.Enums;
    using Welvalin.Dialogs;
    using Welvalin.Managers;
    using Welvalin.Shared.Scripts.Data;
    using Welvalin.Shared.Scripts.Enums;
    using Welvalin.Shared.Scripts.Managers;
    using Welvalin.Shared.Scripts.Panels;
    using Welvalin.Shared.Utils;
    using Welvalin.UI;
    using Welvalin.UI.Shop.Enums;
    using UnityEngine;
    using Enums = global::Shared.Enums;

    public class PanelsManager : MonoSingleton<PanelsManager>
    {
        /// <summary>
        /// Default delay handed to CoroutineManager.RunWithDelay before the touch blocker hides
        /// itself.
        /// </summary>
        private const float MaxDisableTimeByDefault = 5.0f;

        [SerializeField]
        private ModalPanel[] _modalPanels;

        [SerializeField]
        private PopUpPanel[] _popUpPanels;

        [SerializeField]
        private Transform _touchBlocker;

        public Canvas UiCanvas;

        /// <summary>
        /// Requests are kept in order and removed only in Update, either when shown or when
        /// dropped.
        /// </summary>
        private readonly LinkedList<PanelToShow> _queue = new LinkedList<PanelToShow>();

        private ModalPanel _curentModalPanel;

        /// <summary>
        /// Keyed by popup type, so a second popup of the same type replaces the first entry.
        /// </summary>
        private readonly SortedList<Enums.PopUpPanelType, PopUpPanel> _activePopUpPanels = new SortedList<Enums.PopUpPanelType, PopUpPanel>();

        private MonoBehaviour _overscreen;

        /// <summary>
        /// Counter of touch blocker enables; each timeout compares against it so that only the most
        /// recent enable can hide the blocker.
        /// </summary>
        private int _touchBlockerEnableCount;

        private class PanelToShow
        {
            public PanelBase Panel;

            public Action<bool> Callback;
        }

        protected override void Awake()
        {
            // When another instance already exists, this one takes over that instance's panel
            // arrays and empties its own queue and active popup list before base.Awake.
            if (MonoSingleton<PanelsManager>.Instance != null && MonoSingleton<PanelsManager>.Instance != this)
            {
                _modalPanels = MonoSingleton<PanelsManager>.Instance._modalPanels;
                _popUpPanels = MonoSingleton<PanelsManager>.Instance._popUpPanels;
                _queue.Clear();
                _activePopUpPanels.Clear();
            }

            base.Awake();
        }

        public ModalPanel GetPanel(ModalPanelType modalPanelType)
        {
            // Returns null when nothing matches; ShowPanel then queues nothing.
            return _modalPanels.FirstOrDefault(p => p.ModalPanelType == modalPanelType);
        }

        public PopUpPanel GetPanel(Enums.PopUpPanelType popUpPanelType)
        {
            return _popUpPanels.FirstOrDefault(p => p.PopUpPanelType == popUpPanelType);
        }

        public void ShowPanel(ModalPanel panel, Action<bool> callback = null)
        {
            ShowPanel((PanelBase)panel, callback);
        }

        public void ShowPanel(PopUpPanel panel, Action<bool> callback = null)
        {
            ShowPanel((PanelBase)panel, callback);
        }

        public DummyPopUpPanel ShowPopup(string text, Vector3 pos, GameObject go)
        {
            // Throws InvalidCastException if the DummyPanel entry is not a DummyPopUpPanel, and
            // NullReferenceException at Init if there is none.
            var dummy = (DummyPopUpPanel)GetPanel(Enums.PopUpPanelType.DummyPanel);
            dummy.Init(text, pos, go, DummyPopupPanelStyle.Big);
            ShowPanel(dummy);
            return dummy;
        }

        private void ShowPanel(PanelBase panel, Action<bool> closeCallback = null)
        {
            // Requests made while touch input is disabled are dropped rather than queued, and
            // their callback never runs.
            if (Welvalin.App.TouchInputSwitcher.IsDisabled())
            {
                return;
            }

            if (panel != null)
            {
                _queue.AddLast(new PanelToShow()
                {
                    Panel = panel,
                    Callback = result =>
                    {
                        // Runs when the panel closes via PanelBase.OnClosed: the bookkeeping comes
                        // first, so the caller's callback already sees no current modal.
                        if (panel.PanelType == PanelType.Modal)
                        {
                            _curentModalPanel = null;
                        }
                        else if (panel.PanelType == PanelType.PopUp)
                        {
                            var casted = (PopUpPanel)panel;
                            _activePopUpPanels.Remove(casted.PopUpPanelType);
                        }

                        if (closeCallback != null)
                        {
                            closeCallback(result);
                        }
                    }
                });
            }
        }

        private bool IsModalOpened()
        {
            return _curentModalPanel != null || _overscreen != null;
        }

        private void Update()
        {
            // Escape opens the exit modal only when no modal or overscreen is up and the game is
            // not in arcanoid mode.
            if (Input.GetKeyDown(KeyCode.Escape) && !IsModalOpened() && !Welvalin.Shared.Scripts.Game.SceneManager.IsInArcanoid)
            {
                ExitModal.Show();
            }

            // A current modal blocks the whole queue, popups included, so only one modal is ever
            // shown at a time.
            if (!_queue.Any() || _curentModalPanel != null || MonoSingleton<DialogsController>.Instance.IsHasOpenDialogs())
            {
                return;
            }

            var panelToShow = _queue.First();
            // A popup that is still on screen is resolved first. If it is open, a repeat from the
            // same opener drops the request and closes it, while a different opener is reset now
            // and shown on a later frame. If it is opening, the same opener force-closes it, while
            // a different opener is reset and shown in this frame. If it is closing, the same
            // opener drops the request and a different opener waits.
            if (panelToShow.Panel.PanelType == PanelType.PopUp)
            {
                var castedPanel = (PopUpPanel)panelToShow.Panel;
                switch (castedPanel.PanelState)
                {
                    case PanelState.Opened:
                        if (castedPanel.HasSameOpener())
                        {
                            _queue.Remove(panelToShow);
                            castedPanel.Close();
                        }
                        else
                        {
                            // OnClosed fires the old wrapper, removing the popup from
                            // _activePopUpPanels and deactivating it; the entry stays at the head
                            // and is shown next Update.
                            castedPanel.OnClosed();
                        }

                        return;
                    case PanelState.Opening:
                        if (castedPanel.HasSameOpener())
                        {
                            _queue.Remove(panelToShow);
                            castedPanel.OnClosed();
                            return;
                        }

                        castedPanel.OnClosed();
                        break;
                    case PanelState.Closing:
                        if (castedPanel.HasSameOpener())
                        {
                            _queue.Remove(panelToShow);
                        }
                        return;
                }
            }

            // Removed before Show, so a request is shown at most once.
            _queue.Remove(panelToShow);
            panelToShow.Panel.Show(panelToShow.Callback);

            switch (panelToShow.Panel.PanelType)
            {
                case PanelType.Modal:
                    _curentModalPanel = (ModalPanel)panelToShow.Panel;
                    break;
                case PanelType.PopUp:
                    var popUpPanel = (PopUpPanel)panelToShow.Panel;
                    if (_activePopUpPanels.ContainsKey(popUpPanel.PopUpPanelType))
                    {
                        _activePopUpPanels[popUpPanel.PopUpPanelType] = popUpPanel;
                    }
                    else
                    {
                        _activePopUpPanels.Add(popUpPanel.PopUpPanelType, popUpPanel);
                    }

                    break;
            }
        }

        public void SetTouchBlockerEnabled(bool isEnabled, float maxBlockTime = MaxDisableTimeByDefault)
        {
            // Disabling hides the blocker at once, whatever timeouts are still pending.
            _touchBlocker.gameObject.SetActive(isEnabled);
            if (isEnabled)
            {
                var enableCount = ++_touchBlockerEnableCount;
                CoroutineManager.RunWithDelay(() =>
                {
                    // Only the newest enable's timeout may hide the blocker: enable twice (count
                    // 1, then 2), and the first timeout sees 2 != 1 and does nothing.
                    if (enableCount == _touchBlockerEnableCount)
                    {
                        _touchBlocker.gameObject.SetActive(false);
                    }
                }, maxBlockTime);
            }
        }

        public void OnOverscreenOpen(MonoBehaviour overscreen)
        {
            if (_overscreen != null)
            {
                Debug.LogError("Two overscreens is not allow");
            }

            // A second overscreen is logged as an error but still replaces the first.
            _overscreen = overscreen;
        }

        public void OnOverscreenClose(MonoBehaviour overscreen)
        {
            if (_overscreen == null || _overscreen != overscreen)
            {
                Debug.LogError("Wrong overscreen to close");
            }

            // Cleared even when the error above fired, so a mismatched close still frees the slot.
            _overscreen = null;
        }
    }
}
