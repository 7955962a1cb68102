/*
 * Loads dialog definitions from a settings file or a bundled resource, keeps their progress, and
 * shows at most one dialog view at a time on a canvas. Init fills the list; UpdateDialogs then
 * restores saved progress, refreshes every dialog and subscribes to gameplay messages. Each
 * handled message shows the first incomplete dialog that wants to be shown. Progress can be
 * exported as a JSON array and read back by dialog Id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welvalin.App.Server.Managers;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Dialogs;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Dialogs
{
    /// <summary>
    ///     Контролер обработки диалогов
    /// </summary>
    public class DialogsController : MonoSingleton<DialogsController>
    {
        /// <summary>
        /// Serves both as the settings path handed to SettingsFileManager and as the Resources path
        /// of the bundled fallback.
        /// </summary>
        private const string Path = "Data/Settings/Dialogs";
        private readonly List<Dialog> _dialogs = new List<Dialog>();
        [SerializeField]
        private RectTransform _canvasTransform;

        [SerializeField]
        private DialogBehaviour _dialogBehaviour;
        /// <summary>
        /// The currently shown dialog view, or null when none is open; it is replaced whenever
        /// another dialog is shown.
        /// </summary>
        private DialogBehaviour _tempInstance;

        public DialogsController()
        {
        }

        protected override void Init()
        {
            LoadDialogs();
        }

        public Dialog FindDialogById(int dialogId)
        {
            return _dialogs.FirstOrDefault(x => x.Id == dialogId);
        }

        public bool IsHasOpenDialogs()
        {
            return _tempInstance != null;
        }

        /// <summary>
        /// Builds a JSON array with one entry per loaded dialog, in load order, from each dialog's
        /// own progress serialisation.
        /// </summary>
        public string GetDialogsProgressJsonString()
        {
            var dialogsProgress = new JSONObject(JSONObject.Type.ARRAY);
            _dialogs.ForEach(d => { dialogsProgress.Add(d.ProgressToJson()); });

            return dialogsProgress.ToString();
        }

        /// <summary>
        /// Non-array input is ignored. Entries whose Id matches no loaded dialog are skipped, and
        /// each loaded dialog with no entry at all gets UpdateNewTriggers instead; for example,
        /// progress Ids 1 and 2 against dialogs 1, 2 and 3 overwrite 1 and 2 and update triggers on
        /// 3.
        /// </summary>
        public void OverwriteProgress(JSONObject progress)
        {
            if (!progress.IsArray)
            {
                return;
            }

            foreach (var dialogData in progress.list)
            {
                var dialog = _dialogs.FirstOrDefault(x => x.Id == (int) dialogData["Id"].i);
                if (dialog == null)
                {
                    continue;
                }

                dialog.OverwriteProgress(dialogData);
            }

            foreach (var dialog in _dialogs)
            {
                if (progress.list.Any(p => (int) p["Id"].i == dialog.Id))
                {
                    continue;
                }

                dialog.UpdateNewTriggers();
            }
        }

        public void UpdateDialogs(PlayerData playerData)
        {
            if (playerData.DialogsJsonData != null)
            {
                OverwriteProgress(playerData.DialogsJsonData);
            }

            // Saved progress is applied and dialogs are refreshed before the listeners are added,
            // so the first handled message sees restored state.
            RefreshDialogs();

            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.DialogComplete, HandleMessage);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.TutorialEvent, HandleMessage);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.EnterToEpisode, HandleMessage);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.EnterToLevel, HandleMessage);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.TriggerActiveted, HandleMessage);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.LevelComplete, HadleLevelCompleteEvent);
        }

        /// <summary>
        /// An unknown Id returns without showing anything and without calling onDialogComplete.
        /// </summary>
        public void ShowDialog(int dialogId, Action<int> onDialogComplete = null)
        {
            var dialog = _dialogs.FirstOrDefault(d => d.Id == dialogId);
            if (dialog == null)
            {
                return;
            }

            ShowDialog(dialog, onDialogComplete);
        }

        private bool HadleLevelCompleteEvent(IMessage msg)
        {
            RefreshDialogs();
            return false;
        }

        /// <summary>
        /// Every subscribed message type runs the same check, and the message type is recorded as
        /// the dialog's activation type. Only EnterToEpisode reports that nothing was shown.
        /// Dialogs are refreshed after the check whether or not one was shown.
        /// </summary>
        private bool HandleMessage(IMessage msg)
        {
            var activeDialog = _dialogs.FirstOrDefault(d => !d.IsComplete && d.IsNeedToShow());
            if (activeDialog != null)
            {
                ShowDialog(activeDialog, null, msg.Type);
            }
            else if (msg.Type == MessageType.EnterToEpisode)
            {
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new DialogNothingToShowMessage());
            }

            RefreshDialogs();
            return false;
        }

        private void ShowDialog(Dialog dialog,
            Action<int> onDialogComplete = null,
            MessageType activationType = MessageType.None)
        {
            // The old view is hidden first because Unity destroys an object only at the end of the
            // frame, so it would otherwise stay visible next to the new one.
            if (_tempInstance != null)
            {
                _tempInstance.gameObject.SetActive(false);
                Destroy(_tempInstance.gameObject);
                _tempInstance = null;
            }

            _tempInstance = Instantiate(_dialogBehaviour);
            var rt = _tempInstance.GetComponent<RectTransform>();
            rt.SetParent(_canvasTransform);
            rt.localScale = Vector3.one;
            rt.localPosition = Vector3.zero;
            dialog.IsShowed = true;
            dialog.ActivationType = activationType;
            // The completion callback tears down the view held in the field and clears it before
            // the caller's callback receives the dialog Id.
            _tempInstance.SetDialog(dialog, () =>
            {
                _tempInstance.gameObject.SetActive(false);
                Destroy(_tempInstance.gameObject);
                _tempInstance = null;
                if (onDialogComplete != null)
                {
                    onDialogComplete(dialog.Id);
                }
            });
        }

        private void RefreshDialogs()
        {
            foreach (var dialog in _dialogs)
            {
                dialog.Refresh();
            }
        }

        /// <summary>
        /// A settings file on disk takes precedence over the bundled resource. If neither yields
        /// text, the current list is left as it is; otherwise the top-level JSON list is parsed
        /// into a fresh set of dialogs.
        /// </summary>
        private void LoadDialogs()
        {
            var dataPath = SettingsFileManager.GetSettingsDataPath(Path);
            string data;

            if (File.Exists(dataPath))
            {
                data = File.ReadAllText(dataPath);
            }
            else
            {
                var jsonTextFile = Resources.Load(Path, typeof(TextAsset)) as TextAsset;
                if (jsonTextFile == null || string.IsNullOrEmpty(jsonTextFile.text))
                {
                    return;
                }

                data = jsonTextFile.text;
            }

            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            var jsonObj = new JSONObject(data);
            _dialogs.Clear();
            jsonObj.list.ForEach(j => { _dialogs.Add(new Dialog(j)); });
        }
    }
}
