/*
 * Runs the bombing-spell tutorial inside an arkanoid level in two dialog stages driven by
 * BrickDestroyed messages. Init hides the spell and subscribes to level messages. When three or
 * fewer bricks remain, dialog 8 reveals the spell and a finger-tap hint on its button. When none
 * remain, dialog 9 ends the tutorial through Complete. The level reference is found lazily and
 * refreshed on each EnterToLevel message.
 */
using System.Linq;
using Welvalin.Arkanoid;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Dialogs;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Managers;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial.Interactable;
using Welvalin.UI.Arkanoid.Spells;
using UnityEngine;

namespace Welvalin.Tutorial.Behaviour
{
    public class BombingSpellTutorial : ITutorialBehaviour
    {
        private TutorialInfo _tutorialInfo;
        private Arkanoid.Level _level;
        /// <summary>
        /// Guards the first stage so the three-brick dialog is shown only once, since every later
        /// brick still reaches the handler.
        /// </summary>
        private bool _firstPartCompleted;
        private BombingSpellController _bombingSpell;
        public BombingSpellTutorial()
        {
        }

        private Arkanoid.Level Level {
            // Looks up the scene's Level on first use and caches it; EnterToLevelHandler replaces
            // the cached value.
            get { return _level ?? (_level = Object.FindObjectOfType<Arkanoid.Level>()); }
            set { _level = value; }
        }

        public TutorialType Type {
            get {
                return TutorialType.BombingSpellTutorial;
            }
        }

        public void Init(TutorialInfo info) {
            _tutorialInfo = info;
            _bombingSpell = (BombingSpellController) Level.GetSpellControllerByCategory(SpellCategory.Bombing);
            // The spell stays hidden until the first dialog stage calls ShowForTutorial.
            _bombingSpell.HideForTutorial();
            
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.BrickDestroyed, BrickDestroyedHandler, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.EnterToLevel, EnterToLevelHandler, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));
        }

        public void Update() {
        }

        public void Complete() {
            // Both listeners are dropped first, so no further brick or level events reach this
            // tutorial.
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.EnterToLevel,
                EnterToLevelHandler, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.BrickDestroyed,
                BrickDestroyedHandler, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialCompleteMessage(Type));
            OnAfterComplete(_tutorialInfo);
        }


        public void OnAfterComplete(TutorialInfo info) {
            MonoSingleton<DevToDevController>.Instance.SendTutorialCompleteCustomEvent(info.Id);
        }

        private bool EnterToLevelHandler(IMessage message) {
            Level = Object.FindObjectOfType<Arkanoid.Level>();
            return false;
        }
        private bool BrickDestroyedHandler(IMessage message) {
            // The empty check comes first. With 0 bricks the final stage runs, with 1 to 3 the
            // first stage runs, and with 4 or more nothing happens.
            if (Level.GetBricks().Length<=0) {
                // Unsubscribes immediately so that the delayed final dialog is scheduled only
                // once.
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.BrickDestroyed,
                    BrickDestroyedHandler, ListenerPriority.MiddleLevel);
                // After one second, a level dialog message pauses the level and shows dialog 9.
                // When that dialog finishes, the tutorial completes, the level unpauses and the
                // message is released.
                CoroutineManager.RunWithDelay(()=>{
                    Level.LevelMessagesManager.Show(Arkanoid.LevelMessages.Enums.LevelMessageType.Dialog, onComplete => {
                        Level.Pause();
                        MonoSingleton<DialogsController>.Instance.ShowDialog(9, dialogId => {
                            Complete();
                            Level.Unpause();
                            onComplete();
                        });
                    });
                }, 1f);
            } else if (Level.GetBricks().Length <= 3) {
                if(_firstPartCompleted)
                    return false;
                _firstPartCompleted = true;
                Level.LevelMessagesManager.Show(Arkanoid.LevelMessages.Enums.LevelMessageType.Dialog, onComplete => {
                    Level.Pause();
                    MonoSingleton<DialogsController>.Instance.ShowDialog(8, dialogId => {
                        // The closed dialog id must appear in this tutorial's dialog list;
                        // otherwise the level simply resumes and no hint is shown.
                        var dialog = _tutorialInfo.Dialogs.FirstOrDefault(d=>d.DialogId == dialogId);
                        if ((dialog == null) || _bombingSpell == null) {
                            Level.Unpause();
                            onComplete();
                            return;
                        }

                        Level.CanShowSpells = true;
                        _bombingSpell.ShowForTutorial();
                        // The interactable is picked by the dialog's AnimationId and cast to the
                        // finger-tap hint. Its callback activates the spell button animation and
                        // unpauses the level while pausing each ball, then releases the dialog
                        // message.
                        var tutor = (FingerTapOnBombingSpellButton) MonoSingleton<TutorialController>.Instance.GetInteractableObjectBase(dialog.AnimationId, () => {
                            _bombingSpell.ActivateSpellButtonAnimator();
                            Level.Unpause();
                            foreach (Ball ball in Level.Balls)
                            {
                                ball.Pause();
                            }    
                            onComplete();
                        });
                        tutor.SetButton(_bombingSpell.Button, _bombingSpell.transform);
                    });
                });
            }
            return false;
        }
    }
}
