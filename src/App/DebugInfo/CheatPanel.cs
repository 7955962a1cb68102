/*
 * Draws an IMGUI cheat panel below DebugPanel's tab row each time DebugPanel calls DrawGui. It
 * fills the rest of the screen with a vertical scroll view. The top part depends on the scene:
 * brick cheats in the arcanoid scene, otherwise level, resource, energy and timer cheats. Spell
 * and save-reset buttons come after either set. Every button calls one CheatManager method in the
 * GUI pass where the click is reported. Each click branch then closes its horizontal row and
 * returns from its drawing method, so the remaining buttons in that method are skipped for that
 * pass.
 */
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.App.DebugInfo
{
    public class CheatPanel : DebugInfoObject
    {
        #region Variables

        /// <summary>
        /// Set once the save has been wiped so the reset button tells the user to reload. No shown
        /// code clears it, so the caption keeps that text for the life of this persistent object.
        /// </summary>
        private bool     _needReload;
        /// <summary>
        /// Stored between calls because the IMGUI scroll view takes its position in each call and
        /// returns the updated one.
        /// </summary>
        private Vector2 _scrollPosition = Vector2.zero;

        #endregion

        public CheatPanel() { }

        #region Unity lifecycle

        private void Awake()
        {
            // The instance is created by DebugPanel through Instantiate and is kept across scene
            // loads together with that panel.
            DontDestroyOnLoad(this);
        }

        #endregion

        #region DebugInfoObject methods

        /// <summary>
        /// Every BeginHorizontal has a matching EndHorizontal on each path, including the early
        /// returns after a click, so the layout groups stay balanced when the method exits partway
        /// through.
        /// </summary>
        private void DrawCommonCheats(GUIStyle labelsStyle, GUIStyle buttonStyle, float buttonWidth, float buttonHeight)
        {
            GUILayout.Label("Spells", labelsStyle);
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Add spells", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                App.Cheats.CheatManager.Instance.SetSpells();
                GUILayout.EndHorizontal();
                return;
            }
            if (GUILayout.Button("Reset spells", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                App.Cheats.CheatManager.Instance.ResetSpells();
                GUILayout.EndHorizontal();
                return;
            }
            GUILayout.EndHorizontal();

            GUILayout.Label("Reset Game", labelsStyle);
            GUILayout.BeginHorizontal(); 
            // The caption depends on _needReload; clicking it again after a wipe calls ResetSave
            // again.
            if (GUILayout.Button(
                !_needReload ? "Reset game progress" : "Reload the game to apply", buttonStyle,
                GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                App.Cheats.CheatManager.Instance.ResetSave();
                _needReload = true;
                GUILayout.EndHorizontal();
                return;
            }
            GUILayout.EndHorizontal();
        }

        private void DrawArcanoidCheats(GUIStyle labelsStyle, GUIStyle buttonStyle, float buttonWidth, float buttonHeight)
        {
            GUILayout.Label("Level cheats", labelsStyle);
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Destroy all bricks", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                App.Cheats.CheatManager.Instance.DestroyAllBricks();
                GUILayout.EndHorizontal();
                return;
            }
            GUILayout.EndHorizontal();
        }

        private void DrawEpisodeCheats(GUIStyle labelsStyle, GUIStyle buttonStyle, float buttonWidth, float buttonHeight)
        {
            GUILayout.Label("Level progress", labelsStyle);
            GUILayout.BeginHorizontal();
            // Queried on every pass, so the button label follows the current house.
            var currentLevelId = Game.MapManager.GetCurrentHouseId();
            if (GUILayout.Button($"Finish current level: {currentLevelId}", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                App.Cheats.CheatManager.Instance.FinishLevel(currentLevelId);
                GUILayout.EndHorizontal();
                return;
            }
            // Adds one button per episode, numbered 1 through GetEpisodesCount inclusive, all in
            // the same horizontal row. For example, three episodes produce the buttons 1, 2 and 3.
            for (var i = 1; i <= Game.SceneManager.GetEpisodesCount(); i++)
            {
                if (GUILayout.Button($"Finish episode: {i}", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
                {
                    App.Cheats.CheatManager.Instance.FinishAllLevelOnEpisode(i);
                    GUILayout.EndHorizontal();
                    return;
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.Label("Resources", labelsStyle);
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Add resources", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                App.Cheats.CheatManager.Instance.SetMaximumResources();
                GUILayout.EndHorizontal();
                return;
            }
            if (GUILayout.Button("Reset resources", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                App.Cheats.CheatManager.Instance.ResetResources();
                GUILayout.EndHorizontal();
                return;
            }
            if (GUILayout.Button("Max energy", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                App.Cheats.CheatManager.Instance.SetMaximumEnergy();
                GUILayout.EndHorizontal();
                return;
            }
            if (GUILayout.Button("Reset energy", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                App.Cheats.CheatManager.Instance.ResetEnergy();
                GUILayout.EndHorizontal();
                return;
            }
            GUILayout.EndHorizontal();
            
            GUILayout.Label("Timers", labelsStyle);
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Reset chest timer", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                App.Cheats.CheatManager.Instance.ResetChestTimer();
                GUILayout.EndHorizontal();
                return;
            }
            if (GUILayout.Button("Reset adv timers", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                App.Cheats.CheatManager.Instance.ResetAdvertisingViewHistory();
                GUILayout.EndHorizontal();
                return;
            }
            if (GUILayout.Button("Set all adv watched", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                App.Cheats.CheatManager.Instance.SetAdvertisingViewHistory();
                GUILayout.EndHorizontal();
                return;
            }
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// offset is the height of DebugPanel's tab row, which is half of a fifth of the screen
        /// width, so the panel begins under the tabs and runs to the bottom of the screen.
        /// </summary>
        public override void DrawGui(float offset)
        {
            // Sets the vertical scrollbar and its thumb to 5% of screen width. GUI.skin is shared,
            // so this width also applies to IMGUI scrollbars drawn after this point.
            float scrollBarWidth = Screen.width * 0.05f;

            GUI.skin.verticalScrollbar.fixedWidth = scrollBarWidth;
            GUI.skin.verticalScrollbarThumb.fixedWidth = scrollBarWidth;

            float height = Screen.height - offset;

            // Draws an empty box over the whole panel area as a backdrop behind the controls.
            GUI.Box(new Rect(0, offset, Screen.width, height), string.Empty);

            // Both styles are rebuilt on every call from the FontSize that DebugPanel assigned.
            GUIStyle labelsStyle = new GUIStyle
            {
                fontSize = FontSize,
                wordWrap = true,
                normal = { textColor = Color.white },
                active = { textColor = Color.white },
                focused = { textColor = Color.white },
            };

            GUIStyle buttonStyle = new GUIStyle("button")
            {
                fontSize = FontSize,
                wordWrap = true,
                normal = {textColor = Color.white},
            };

            // Buttons are square, a fifth of the screen width on each side; for example, a
            // 1080-pixel-wide screen gives 216 by 216 buttons.
            float buttonWidth = Screen.width * 0.2f;
            float buttonHeight = buttonWidth;

            GUILayout.BeginArea(new Rect(0, offset, Screen.width, height));
            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition, GUILayout.Width(Screen.width));
            GUILayout.BeginVertical();

            // The scene decides which cheat set is drawn above the common cheats.
            if (Game.SceneManager.IsInArcanoid)
                DrawArcanoidCheats(labelsStyle, buttonStyle, buttonWidth, buttonHeight);
            else
                DrawEpisodeCheats(labelsStyle, buttonStyle, buttonWidth, buttonHeight);
            
            DrawCommonCheats(labelsStyle, buttonStyle, buttonWidth, buttonHeight);

            // Groups are closed in reverse order of opening (vertical, then scroll view, then
            // area), as IMGUI requires.
            GUILayout.EndVertical();
            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }

        #endregion
    }
}
