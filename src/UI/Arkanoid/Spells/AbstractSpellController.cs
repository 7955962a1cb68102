/*
 * Spell button that subclasses bind to a concrete spell by overriding Spell. A click is handled
 * only in the SelectBall and Game phases. With no charges and the spell off, it opens the buy flow
 * and refreshes the view afterwards. Otherwise Bombing and Earthshake activate once through the
 * info card callback and show the button animation for a time, while Wall and SlowTime toggle
 * between on and off.
 */
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.InfoCard;
using Welvalin.Arkanoid.UI;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

namespace Welvalin.UI.Arkanoid.Spells
{
    using Level = Welvalin.Arkanoid.Level;

    public class AbstractSpellController : MonoBehaviour
    {
        [SerializeField]
        private Button _button;
        
        private SpellView _spellView;
        
        private Level _level;
        
        private InfoCardController _infoCardController;

        private UiController _uiController;
        
        /// <summary>
        /// The base returns null and OnClick dereferences it, so only subclasses that override
        /// Spell work.
        /// </summary>
        public virtual BaseSpell Spell => null;
        public SpellView View => _spellView ?? (_spellView = GetComponent<SpellView>());

        public Button Button => _button;
        protected Level Level => _level ?? (_level = FindObjectOfType<Level>());

        private InfoCardController InfoCardController => 
            _infoCardController ?? (_infoCardController = FindObjectOfType<InfoCardController>());
        
        private UiController UiController => _uiController ?? (_uiController = FindObjectOfType<UiController>());

        #region Unity API

        protected virtual void Awake()
        {
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(OnClick);
        }

        #endregion
        
        public void OnClick()
        {
            if (Level.LevelPhase != LevelPhase.SelectBall && Level.LevelPhase != LevelPhase.Game)
            {
                return;
            }
            
            View.OnTap();

            // The buy flow is considered only when the player holds no charges of this category
            // and the spell is not already running.
            if (Player.GetSpellCount(Spell.SpellCategory) <= 0 && !Spell.IsSpellEnabled)
            {
                FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press");
                // False only when the view is already open for a Wall or SlowTime spell; in that
                // case the click falls through to the toggle below instead of opening the shop.
                bool needOpenViewSpell =  !(View.IsOpened &&  (Spell.SpellCategory == SpellCategory.Wall || Spell.SpellCategory == SpellCategory.SlowTime));

                if (needOpenViewSpell)
                {
                    // Returning here skips activation; the view refreshes once the buy callback
                    // runs.
                    UiController.BuySpell(Spell.SpellCategory, () => { View.Refresh(true); });
                    return;
                }
            }

            switch (Spell.SpellCategory)
            {
                case SpellCategory.Bombing:
                case SpellCategory.Earthshake:
                {
                    View.Open();
                    
                    // Activation is deferred until the info card invokes this callback, so the
                    // spell, the animation and the refresh all happen there.
                    InfoCardController.OnSpellActivation(Spell.SpellCategory, () =>
                    {
                        Spell.Activate();

                        if (Spell.SpellCategory == SpellCategory.Earthshake)
                        {
                            var earthshakeSpell = (EarthshakeSpell) Spell;
                            // The animation lasts the spell's own Duration for Earthshake and a
                            // fixed 1.5 s for Bombing.
                            StartCoroutine(ActivateSpellAnimatorForPeriod(earthshakeSpell.Duration));
                        }
                        else
                        {
                            StartCoroutine(ActivateSpellAnimatorForPeriod(1.5f));    
                        }
                        
                        View.Refresh(false);
                    });
                    break;
                }
                case SpellCategory.Wall:
                case SpellCategory.SlowTime:
                {
                    // Wall and SlowTime act as toggles: the first tap activates through the info
                    // card, and a tap while enabled deactivates at once.
                    if (!Spell.IsSpellEnabled)
                    {
                        View.Open(); 
                    
                        InfoCardController.OnSpellActivation(Spell.SpellCategory, () =>
                        {
                            Spell.Activate();
                            ActivateSpellButtonAnimator();
                            
                            View.Select(true);
                            View.Refresh(false);
                        });
                    

                    }
                    else
                    {
                        View.Close();
                        Spell.Deactivate();
                        
                        FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press");
                        DeactivateSpellButtonAnimator();

                        View.Select(false);
                        View.Refresh(false);
                    }
                
                    break;
                }
            }
        }
        
        /// <summary>
        /// Started on this MonoBehaviour, so disabling the object stops it before the deactivate
        /// step.
        /// </summary>
        private IEnumerator ActivateSpellAnimatorForPeriod(float period)
        {
            ActivateSpellButtonAnimator();
            
            yield return new WaitForSeconds(period);
            DeactivateSpellButtonAnimator();
        }

        public void ActivateSpellButtonAnimator()
        {
        }
        
        public void DeactivateSpellButtonAnimator()
        {
        }
    }
}
