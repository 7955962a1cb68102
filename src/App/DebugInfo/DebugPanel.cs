/*
 * Hosts debug panels as tabs along the top of the screen. In Awake, when debug info is enabled, it
 * instantiates the logger and cheat prefabs, stores them by PanelType and gives each a font size
 * scaled to screen height. It then disables itself until DebugInfoEnabler switches it on. OnGUI
 * draws the selected panel under a row of tab buttons. Pressing a tab selects it, or closes it if
 * it is already selected, and game touch input is turned off while a panel is open.
 */
using System.Collections.Generic;
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.App.DebugInfo
{
    public class DebugPanel : MonoBehaviour
    {
        private enum PanelType
        {
            None,
            
            Log,
            Cheat,
        }
        
        [SerializeField] private GameObject _loggerPrefab;
        [SerializeField] private GameObject _cheatPanelPrefab;

        [SerializeField] private LocalizationLanguage _localizationLanguage;

        private enum LocalizationLanguage
        {
            Russian = 1,
            English = 2,
            SimplifiedChinese = 3,
            TraditionalChinese = 4,
        }

        private const float UiBaseScreenHeight = 1024f;

        private readonly Dictionary<PanelType, DebugInfoObject> _panels = new Dictionary<PanelType, DebugInfoObject>();

        private PanelType _type;

        /// <summary>
        /// Replaced in Awake by the scaled size.
        /// </summary>
        private int _fontSize = 30;

        #region Unity lifecycle

        /// <summary>
        /// Scales against a reference height of 1024 pixels: on a 2048-pixel-high screen a base of
        /// 25 becomes 50, and on a 768-pixel screen it becomes 18.75, which rounds to 19.
        /// </summary>
        private int GetScaledFontSize(int baseFontSize)
        {
            float scaleFactor = Screen.height / UiBaseScreenHeight;
            return Mathf.RoundToInt(baseFontSize * scaleFactor);
        }
        
        private void Awake()
        {
            _fontSize = GetScaledFontSize(25);
            
            if (Game.Config.IsDebugInfoEnabled)
            {
                Initialize();
                DontDestroyOnLoad(this);
            }

            // Always disabled after Awake, so OnGUI does nothing until another component enables
            // it.
            enabled = false;
        }

        private void Initialize()
        {
            // A missing prefab leaves its tab out, and the key checks keep a second Initialize
            // call from adding duplicates.
            if (_loggerPrefab != null && !_panels.ContainsKey(PanelType.Log))
                _panels.Add(PanelType.Log, Instantiate(_loggerPrefab).GetComponent<DebugInfoObject>());
            
            if (_cheatPanelPrefab != null && !_panels.ContainsKey(PanelType.Cheat))
                _panels.Add(PanelType.Cheat, Instantiate(_cheatPanelPrefab).GetComponent<DebugInfoObject>());

            foreach (var panel in _panels)
            {
                panel.Value.FontSize = _fontSize;
            }
        }

        private void OnGUI()
        {
            float buttonWidth = Screen.width * 0.2f;
            var buttonHeight = buttonWidth / 2;

            // The selected panel is drawn first, with the tab height as its offset so it sits
            // under the tabs.
            if (_type != PanelType.None)
                _panels[_type].DrawGui(buttonHeight);

            GUIStyle buttonStyle = new GUIStyle("button")
            {
                fontSize = _fontSize,
                wordWrap = true,
                normal = {textColor = Color.white},
            };
            
            var key = 0;
            foreach (var panel in _panels)
            {
                // Tabs are laid out left to right in dictionary enumeration order, and the
                // selected tab shows "X" as its caption.
                if (GUI.Button(new Rect(key * buttonWidth, 0, buttonWidth, buttonHeight), 
                               _type == panel.Key ? "X" : panel.Key.ToString(), buttonStyle))
                {
                    // Pressing the open tab closes it and restores game input; pressing another
                    // tab switches to that panel and disables game input.
                    _type = _type == panel.Key ? PanelType.None : panel.Key;
                    if (_type == PanelType.None)
                        TouchInputSwitcher.EnableInputForDebug();
                    else
                        TouchInputSwitcher.DisableInputForDebug();
                    // Returns after a click, so the remaining tabs are not drawn in this pass.
                    return;
                }
                
                key++;
            }
        }

        #endregion
    }
}
