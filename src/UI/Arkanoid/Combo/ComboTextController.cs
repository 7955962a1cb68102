/*
 * Combo popup that, on enable, writes the localized combo text with the current level and plays a
 * sound, then destroys itself when OnAnimationFinished is called.
 */
using Welvalin.Arkanoid;
using TMPro;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Combo
{
    using Level = Welvalin.Arkanoid.Level;

    public class ComboTextController : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _valueText;

        private Level _level;

        public const string SoundEvent = "event:/UI/combo_grade";

        public void OnAnimationFinished()
        {
            Destroy(gameObject);
        }
        
        private void OnEnable()
        {
            // CurrentLevel is zero-based, so combo level 0 is shown as 1.
            _valueText.text = string.Format(I2.Loc.ScriptLocalization.Main.combo_text_level, Level.ComboManager.CurrentLevel + 1);
            FMODUnity.RuntimeManager.PlayOneShot(SoundEvent);
        }
        
        private Level Level => _level ?? (_level = FindObjectOfType<Level>());
    }
}
