/*
 * Turns off touch input by deactivating the LeanTouch object while any tag is registered, each tag
 * carrying its own countdown in seconds. Update on this persistent component counts the timers
 * down and removes expired tags; removing the last one reactivates the object. A separate safety
 * timer, reset by every disable or enable call, restores input, logs an error and throws once it
 * passes MaxDisabledTime, unless debug disabling is on.
 */
using System.Collections.Generic;
using System.Linq;
using Lean.Touch;
using Welvalin.Shared.Utils;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.App
{
    public class TouchInputSwitcher : MonoBehaviour
    {
        const float MaxDisabledTime = 10;
        
        static readonly Dictionary<string, float> _disabledTags = new Dictionary<string, float>();
        static LeanTouch _disabledInstance;
        
        static float _disabledSafeTimer;
        static bool _disabledForDebug;

        public static void DisableInput(string disableTag, float seconds = MaxDisabledTime)
        {
            // Only the first tag deactivates the object; the instance is kept so the same object
            // can be reactivated later.
            if (_disabledTags.Count == 0)
            {
                _disabledInstance = LeanTouch.Instance;
                _disabledInstance.gameObject.SetActive(false);
                if (MonoSingleton<PanelsManager>.Instance.UiCanvas != null)
                    {
                    }
            }
         
            // Registering a tag again overwrites its remaining time, e.g. calling with 3 when 1
            // second is left makes it 3.
            _disabledTags[disableTag] = seconds;

            _disabledSafeTimer = 0;
        }
        
        public static void EnabledInput(string disableTag)
        {
            if (!_disabledTags.ContainsKey(disableTag))
                return;

            _disabledTags.Remove(disableTag);
            _disabledSafeTimer = 0;
            
            if (_disabledTags.Count == 0 && _disabledInstance != null)
            {
                EnableLeanTouchObject();
            }
        }

        static void EnableLeanTouchObject()
        {
            _disabledTags.Clear();
            _disabledInstance.gameObject.SetActive(true);
            _disabledInstance = null;
            if (MonoSingleton<PanelsManager>.Instance.UiCanvas != null)
            {
            }
        }

        void UpdateTimers()
        {
            // Keys are copied first because EnabledInput removes entries inside the loop. Tags A=2
            // and B=5 expire about 2 and 5 seconds later, and B's removal reactivates the object.
            var keys = _disabledTags.Keys.ToArray();
            for (int i = 0; i < keys.Length; i++)
            {
                _disabledTags[keys[i]] -= Time.deltaTime;
                if (_disabledTags[keys[i]] < 0)
                    EnabledInput(keys[i]);
            }
        }

        void CheckAllowedDisableLength()
        {
            if (_disabledTags.Count == 0)
                return;

            _disabledSafeTimer += Time.deltaTime;
            // Input is restored before the throw, so it comes back even though the rest of this
            // Update, including UpdateTimers, does not run.
            if (_disabledSafeTimer > MaxDisabledTime && !_disabledForDebug)
            {
                Debug.LogError("Touch input is disabled too long: " + _disabledTags.First().Key);
                EnableLeanTouchObject();
                throw new System.Exception();
            }
        }

        private void Update()
        {
            CheckAllowedDisableLength();
            UpdateTimers();
        }

        public static bool IsDisabled()
        {
            return _disabledTags.Count > 0;
        }

        void Start()
        {
            DontDestroyOnLoad(gameObject);
        }

        public static void DisableInputForDebug()
        {
            if (_disabledForDebug) return;
            _disabledForDebug = true;
            DisableInput("Debug", MaxDisabledTime);
        }
        
        public static void EnableInputForDebug()
        {
            if (!_disabledForDebug) return;
            _disabledForDebug = false;
            EnabledInput("Debug");
        }
    }
}
