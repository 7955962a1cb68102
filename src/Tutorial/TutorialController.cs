/*
 * Loads tutorial definitions from a settings file or a bundled resource when the singleton
 * initializes, restores saved progress from player data, and then reacts to game messages.
 * UpdateTutorials must run after loading: it merges the save into the loaded TutorialInfo list,
 * refreshes every tutorial and subscribes the handlers. On level entry, dialog completion or
 * trigger activation, HandleMessage refreshes the tutorials and starts a behaviour for each one
 * whose triggers have all fired; level and tutorial completion only refresh. It also instantiates
 * interactable prefabs under the tutorial canvas and reports whether saving is allowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welvalin.App.Server.Managers;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Shared.Utils;
using Welvalin.Triggers;
using Welvalin.Tutorial.Behaviour;
using Welvalin.Tutorial.Interactable;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Welvalin.Tutorial
{
    public sealed class TutorialController : MonoSingleton<TutorialController>
    {
        /// <summary>
        /// Relative path used both for the settings file on disk and for the Resources text asset.
        /// </summary>
        private const string Path = "Data/Settings/Tutorial";

        [SerializeField]
        private RectTransform _canvasTransform;

        /// <summary>
        /// Prefab candidates looked up by their Id; when several share an Id the first in the array
        /// wins.
        /// </summary>
        [SerializeField]
        private InteractableObjectBase[] _interpretableObjectBases;

        /// <summary>
        /// Filled by LoadTutorials in the order the settings list them; that order is also the
        /// order of the progress array.
        /// </summary>
        private readonly List<TutorialInfo> _tutorials = new List<TutorialInfo>();

        /// <summary>
        /// Types whose behaviour has already been started; a type is added once and never removed
        /// here, so each type's behaviour starts at most once per controller.
        /// </summary>
        private readonly List<TutorialType> _activatedTutorials = new List<TutorialType>();

        protected override void Init()
        {
            LoadTutorials();
        }

        public TutorialInfo FindTutorialByType(TutorialType tutorialType)
        {
            // Returns null when no loaded tutorial has this type.
            return _tutorials.FirstOrDefault(x => x.Type == tutorialType);
        }

        public JSONObject ProgressToJson()
        {
            var progress = new JSONObject(JSONObject.Type.ARRAY);
            // One progress entry per loaded tutorial, each produced by
            // TutorialInfo.ProgressToJson.
            _tutorials.ForEach(d => progress.Add(d.ProgressToJson()));
            return progress;
        }

        public void UpdateTutorials(PlayerData playerData)
        {
            // With no saved tutorial data the loaded definitions keep their initial state and only
            // the refresh below runs.
            if(playerData.TutorialJsonData)
            {
                OverwriteProgress(playerData.TutorialJsonData);
            }

            RefreshTutorials();
            
            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.EnterToLevel, HandleMessage);
            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.DialogComplete, HandleMessage);
            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.TriggerActiveted, HandleMessage);
            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.LevelComplete, HandleTutorialCompleteEvent);
        
            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.TutorialComplete, HandleTutorialCompleteEvent);
        }

        public void ShowTutorialAnimation(int id, Action callback)
        {
            // When no prefab has this id the callback runs at once, so callers continue without an
            // animation.
            var animation = _interpretableObjectBases.FirstOrDefault(anim => anim.Id == id);
            if (animation == null)
            {
                callback();
                return;
            }

            var eventGameObject = Instantiate(animation);

            var transform = eventGameObject.GetComponent<RectTransform>();
            // Parented to the canvas and reset to unit scale at the canvas origin before Init.
            transform.SetParent(_canvasTransform);
            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;
            // On completion the caller's callback runs first, then the instance is destroyed.
            eventGameObject.Init(() =>
            {
                callback();
                Destroy(eventGameObject.gameObject);
            });
        }

        public ITutorialBehaviour GetBehaviour(TutorialType type)
        {
            switch (type)
            {
                case TutorialType.LaunchBallAndUsePaddleTutorial:
                    return new LaunchBallAndUsePaddleTutorial{ };
                case TutorialType.FarmAndQuestPanelTutorial:
                    return new FarmAndQuestPanelTutorial{ };
                case TutorialType.BombingSpellTutorial:
                    return new BombingSpellTutorial{ };
                case TutorialType.FacebookTutorial:
                    return new FacebookTutorial();
                case TutorialType.EnoughConsumableToBuildElixirFarmTutorial:
                    return new EnoughConsumableToBuildElixirFarmTutorial();
                default:
                    // Every type without a case here throws, including when
                    // TutorialInfo.AutoComplete calls this as a tutorial becomes complete.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Same set-up as ShowTutorialAnimation, but returns the instance; when no prefab has the
        /// id it returns null and the callback is never invoked.
        /// </summary>
        internal InteractableObjectBase GetInteractableObjectBase(int id, Action callback)
        {
            var interactableObject = _interpretableObjectBases.FirstOrDefault(t => t.Id == id);
            if (interactableObject == null)
            {
                return null;
            }

            var eventGameObject = Instantiate(interactableObject);

            var transform = eventGameObject.GetComponent<RectTransform>();
            transform.SetParent(_canvasTransform);
            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;
            eventGameObject.Init(() =>
            {
                callback();
                Destroy(eventGameObject.gameObject);
            });

            return eventGameObject;
        }

        private void OverwriteProgress(JSONObject progress)
        {
            // A non-array value leaves all progress untouched, and the reset pass below does not
            // run either.
            if (!progress.IsArray) return;
            foreach (var info in progress.list)
            {
                // Saved entries are matched by Id; entries whose Id matches no loaded tutorial are
                // ignored.
                var tutorial = _tutorials.FirstOrDefault(d => d.Id == info["Id"].i);
                if (tutorial != null)
                {
                    tutorial.OverwriteTutorial(info);
                }
            }
            
            foreach (var tutorial in _tutorials)
            {
                // Tutorials absent from the save get every trigger cleared and are then checked
                // for completion, e.g. a save holding ids 1 and 2 leaves tutorial 3 reset.
                if(progress.list.Any(p => p["Id"].i == tutorial.Id)) continue;
                    
                tutorial.UpdateTriggers();
                tutorial.AutoComplete();
            }
        }

        private bool HandleTutorialCompleteEvent(IMessage msg)
        {
            RefreshTutorials();
            
            return false;
        }

        private bool HandleMessage(IMessage msg)
        {
            RefreshTutorials();

            // Refresh runs first so a tutorial whose last trigger just fired is counted here.
            var tutorials = _tutorials.FindAll(d => d.IsNeedToActivate());
            
            foreach (var tutorialInfo in tutorials)
            {
                // Skips types already started, so repeated messages while a tutorial stays pending
                // do not start a second behaviour.
                if (_activatedTutorials.Contains(tutorialInfo.Type)) continue;

                // A new behaviour object is created and initialized with the matching
                // TutorialInfo.
                var tutorial = GetBehaviour(tutorialInfo.Type);
                tutorial.Init(tutorialInfo);
                _activatedTutorials.Add(tutorialInfo.Type);
            }
            
            return false;
        }

        private void RefreshTutorials()
        {
            foreach (var tutorialInfo in _tutorials)
            {
                tutorialInfo.Refresh();
            }
        }
        
        private void LoadTutorials()
        {
            // Пытаемся загрузить данные из файла, если его нет, то берем из ресурсов
            var filePath = SettingsFileManager.GetSettingsDataPath(Path);
            string text;
            if (File.Exists(filePath))
            {
                text = File.ReadAllText(filePath);
            }
            else
            {
                var jsonFile = Resources.Load(Path, typeof(TextAsset)) as TextAsset;
                // A missing or empty resource returns early, leaving the list as it was and
                // skipping the refresh.
                if (!jsonFile || string.IsNullOrEmpty(jsonFile.text)) return;

                text = jsonFile.text;
            }

            // An empty file on disk skips parsing but still reaches the refresh with the current
            // list.
            if (!string.IsNullOrEmpty(text))
            {
                var settings = new JSONObject(text);

                // Cleared before refilling so a reload replaces the definitions instead of
                // appending to them.
                _tutorials.Clear();
                settings.list.ForEach(jsonObject => { _tutorials.Add(new TutorialInfo(jsonObject)); });
            }

            RefreshTutorials();
        }

        public bool IsSaveAllowed()
        {
            // Saving stays off until the launch-ball-and-paddle tutorial is loaded and marked
            // complete; a missing definition also returns false.
            var tutorial = FindTutorialByType(TutorialType.LaunchBallAndUsePaddleTutorial);

            return tutorial != null && tutorial.IsComplete;
        }
    }
}
