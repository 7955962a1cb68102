/*
 * Turns the DebugPanel on or off with a long press: pointer down starts a timer, Update adds frame
 * time to it, and once the press has lasted more than one second the panel's enabled flag flips.
 * Releasing the pointer earlier cancels the toggle.
 */
using Welvalin.Shared.Scripts;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Welvalin.App.DebugInfo
{
    public class DebugInfoEnabler : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
    {
        /// <summary>
        /// A negative value means no press is in progress; zero or more counts the seconds held so
        /// far.
        /// </summary>
        private float _longTapTimer = -1.0f;

        #region Unity lifecycle

        private void Awake()
        {
            if (!Game.Config.IsDebugInfoEnabled)
                enabled = false;
        }

        private void Update()
        {
            if (_longTapTimer < 0)
                return;

            _longTapTimer += Time.deltaTime;
            // The timer resets to -1 before the toggle, so a continued hold does not toggle again
            // until the pointer is released and pressed again.
            if (_longTapTimer > 1.0f)
            {
                _longTapTimer = -1.0f;
                DebugPanel debugPanel = FindObjectOfType<DebugPanel>();
                if (debugPanel == null)
                    return;

                debugPanel.enabled = !debugPanel.enabled;
            }
        }
        
        #endregion

        #region IPointerUpHandler and IPointerDownHandler implementation

        public void OnPointerUp(PointerEventData eventData)
        {
            _longTapTimer = -1.0f;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Timing starts only when debug info is enabled in the config.
            if (Game.Config.IsDebugInfoEnabled)
                _longTapTimer = 0.0f;
        }

        #endregion
    }
}
