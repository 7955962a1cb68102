/*
 * Plays a dialog as a click-through sequence of lines spoken by two characters, the ball and the
 * king. SetDialog starts at the first line, and each click that is allowed shows the next one. A
 * click counts only after the current character reports its text as shown. Only one character is
 * open at a time: the other is closed first and the new line is shown in its close callback. After
 * the last line, clicking closes the speaker, runs the caller's callback and sends a completion
 * message.
 */
using System;
using FMODUnity;
using Welvalin.EventSystem.Messages.Dialogs;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Welvalin.Dialogs
{
    [RequireComponent(typeof(EventTrigger))]
    public class DialogBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Dialog _dialog;
        [SerializeField]
        private Character _ballCharacter;
        [SerializeField]
        private Character _kingCharacter;
        
        [SerializeField, EventRef]
        private string _dialogEvent;

        private Action _callback;
        private EventTrigger _event;

        private int _currentSlideIndex;
        private DialogItem _currentDialogItem;

        private bool _isCanClick;

        private void Start()
        {
            _event = GetComponent<EventTrigger>();

            var entry = new EventTrigger.Entry {eventID = EventTriggerType.PointerClick};
            // Only clicks whose raycast hit this very object count, so clicks that land on child
            // objects are ignored.
            entry.callback.AddListener((eventData) =>
            {
                if (((PointerEventData) eventData).pointerCurrentRaycast.gameObject == gameObject)
                {
                    OnClick();
                }
            });

            _event.triggers.Add(entry);
            
            // Clicking is enabled again only when a character finishes showing its text.
            _ballCharacter.OnTextShowed += () =>
            {
                _isCanClick = true;
            };
            _ballCharacter.OnStartEvent += () =>
            {
	            RuntimeManager.PlayOneShot(_dialogEvent);
            };
            
            _kingCharacter.OnTextShowed += () =>
            {
                _isCanClick = true;
            };
            _kingCharacter.OnStartEvent += () =>
            {
	            RuntimeManager.PlayOneShot(_dialogEvent);
            };
            
            // Sends the id of whatever dialog `_dialog` holds when Start runs.
            MonoSingleton<EventSystem.MessagingSystem>.Instance.EnqueueMessage(new DialogOpenMessage(_dialog.Id), 0);
        }

        public void SetDialog(Dialog dialog, Action callback)
        {
            _dialog = dialog;
            _callback = callback;

            _currentSlideIndex = 0;
            NextText();
        }

        private void NextText()
        {
            // Needs at least one dialog item; an empty list throws on the first line.
            _currentDialogItem = _dialog.DialogItems[_currentSlideIndex];
            MonoSingleton<EventSystem.MessagingSystem>.Instance.EnqueueMessage(
	            new DialogItemOpenedMessage(_currentDialogItem.Text), 0);
            // The item's Text is a key, localized under the Dialogs category, and the raw key is
            // what the message above carries.
            string text = I2.Loc.ScriptLocalization.Get($"Dialogs/{_currentDialogItem.Text}");
            if (_currentDialogItem.CharacterType == DialogCharacterType.Ball)
            {
                if (!_kingCharacter.IsOpen)
                {
                    _ballCharacter.ShowText(text);
                    _isCanClick = false;
                }
                else
                {
                    // The new line appears only after the king's close finishes, so the two
                    // characters are never open together.
                    _kingCharacter.Close(() =>
                    {
                        _ballCharacter.ShowText(text);
                        _isCanClick = false;
                    });
                }
            }

            if (_currentDialogItem.CharacterType == DialogCharacterType.King)
            {
                if (!_ballCharacter.IsOpen)
                {
                    _kingCharacter.ShowText(text);
                    _isCanClick = false;
                }
                else
                {
                    _ballCharacter.Close(() =>
                    {
                        _kingCharacter.ShowText(text);
                        _isCanClick = false; 
                    });
                }
            }

            // The index moves ahead right away, so afterwards it counts the lines already shown.
            // For example, with 3 lines the third click finds 3 >= 3 and ends the dialog.
            _currentSlideIndex++;
        }

        private void OnClick()
        {
            if (!_isCanClick) return;
            _isCanClick = false;
            
            // Once every line has been shown, the character of the last line is closed and
            // FinishDialogCallback runs from its close callback.
            if (_currentSlideIndex >= _dialog.DialogItems.Count)
            {
                if (_currentDialogItem.CharacterType == DialogCharacterType.Ball)
                {
                    _ballCharacter.Close(FinishDialogCallback);
                }
                else
                {
                    _kingCharacter.Close(FinishDialogCallback);
                }
            }
            else
            {
                NextText();
            }
        }

        /// <summary>
        /// The caller's callback runs before the completion message is queued.
        /// </summary>
        private void FinishDialogCallback()
        {
            _callback();
            MonoSingleton<EventSystem.MessagingSystem>.Instance.EnqueueMessage(new DialogCompleteMessage(_dialog.Id), 0);
        }
    }
}
