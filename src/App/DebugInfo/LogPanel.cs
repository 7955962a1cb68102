using System.Collections.Generic;
using UnityEngine;

namespace Welvalin.App.DebugInfo
{
    public class LogPanel : DebugInfoObject
    {
        private const int MaxLines = 50;

        private readonly List<string> _lines = new List<string>();
        private Vector2 _scrollPosition = Vector2.zero;

        #region Unity lifecycle

        private void Awake()
        {
            DontDestroyOnLoad(this);
            Application.logMessageReceived += OnLogMessageReceived;
        }

        private void OnDestroy()
        {
            Application.logMessageReceived -= OnLogMessageReceived;
        }

        #endregion

        private void OnLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            _lines.Add(type == LogType.Log ? condition : type + ": " + condition);
            if (_lines.Count > MaxLines)
            {
                _lines.RemoveAt(0);
            }
        }

        #region DebugInfoObject methods

        public override void DrawGui(float offset)
        {
            float height = Screen.height - offset;

            GUI.Box(new Rect(0, offset, Screen.width, height), string.Empty);

            GUIStyle labelsStyle = new GUIStyle
            {
                fontSize = FontSize,
                wordWrap = true,
                normal = { textColor = Color.white },
            };

            GUILayout.BeginArea(new Rect(0, offset, Screen.width, height));
            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition, GUILayout.Width(Screen.width));

            foreach (var line in _lines)
            {
                GUILayout.Label(line, labelsStyle);
            }

            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }

        #endregion
    }
}
