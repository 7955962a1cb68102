/*
 * Runs one episode's map scene. On Awake it indexes every LevelController in the scene by Id. Taps
 * on the map are raycast onto level objects: playable houses open the start-level modal after a
 * short delay, and other houses show an info popup. When the episode's entry dialog finishes, or
 * there is no dialog to show, each level is told the episode is stable, and the daily chest may be
 * collected. Splash-screen and selected-quest messages make the selected quest steer the camera
 * toward its target.
 */
#region

using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using Lean.Touch;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Dialogs;
using Welvalin.Follower;
using Welvalin.Follower.Enums;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.ScriptableObjects;
using Welvalin.Music;
using Welvalin.Quests;
using Welvalin.Quests.Behaviour;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Helpers;
using Welvalin.UI;
using Welvalin.UI.StartLevelPopUp;
using Shared.Enums;
using Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using FMODUnity;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

namespace Welvalin.Map.Scripts.Controllers
{
    public class EpisodeSceneController : MonoBehaviour
    {
        [SerializeField] private int _episodeId;

        [SerializeField] private EpisodeConfig _episodeConfig;

        [SerializeField] private Canvas _worldSpaceCanvas;

        /// <summary>
        /// Keyed by LevelController.Id. LevelController.ContinueCompleteLevelAnimation looks up the
        /// next house here by adding one to an Id.
        /// </summary>
        private readonly Dictionary<int, LevelController> _levelControllers = new Dictionary<int, LevelController>();

        /// <summary>
        /// Gate that stops a second start-level modal. It is cleared before the delayed open and
        /// set again only by the modal's result callback.
        /// </summary>
        private bool _canShowLevelStartModal;

        /// <summary>
        /// Starts true for each new instance and turns false on the first OnDisable. After that,
        /// the daily chest is no longer checked when a dialog completes.
        /// </summary>
        private bool _sessionFirstEpisodeOpen = true;

        public Canvas WorldSpaceCanvas
        {
            get { return _worldSpaceCanvas; }
        }
        
        public int EpisodeId
        {
            get { return _episodeId; }
        }

        public EpisodeConfig EpisodeConfig
        {
            get { return _episodeConfig; }
        }

        public Dictionary<int, LevelController> LevelControllers => _levelControllers;

        private ScrollableCamera _scrollableCamera;
        public ScrollableCamera ScrollableCamera
        {
            get { return _scrollableCamera ?? (_scrollableCamera =  FindObjectOfType<ScrollableCamera>()); }
        }

        /// <summary>
        /// Linear search of the config array. Returns the first entry whose type matches, or null
        /// when none does.
        /// </summary>
        public Transform GetHouseAnimationPrefabByType(HouseAnimationType houseAnimationType)
        {
            for (int i = 0; i < EpisodeConfig.HouseAnimationPrefabs.Length; i++)
            {
                if (EpisodeConfig.HouseAnimationPrefabs[i].HouseAnimationType == houseAnimationType)
                {
                    return EpisodeConfig.HouseAnimationPrefabs[i].Prefab;
                }
            }
            return null;
        }

        private void Awake()
        {
            // Dictionary.Add throws on a repeated key, so every LevelController in the scene must
            // have a distinct Id.
            var controllers = FindObjectsOfType<LevelController>();
            foreach (var controller in controllers)
            {
                _levelControllers.Add(controller.Id, controller);
            }

            _canShowLevelStartModal = true;
        }

        private void OnEnable()
        {
            LeanTouch.OnFingerTap += OnTap;

            QuestController.Instance.QuestManager.OnSelectedQuestChanged += QuestSelectedQuestChanged;

            ResourceController resourceController = FindObjectOfType<ResourceController>();
            resourceController.Show(true);

            MessagingSystem.Instance.AddListener(MessageType.SpalashScreeOpen, MessageHandler, ListenerPriority.LowLevel);
            MessagingSystem.Instance.AddListener(MessageType.DialogNothingToShow, OnDialogCompleted, ListenerPriority.LowLevel);
            MessagingSystem.Instance.AddListener(MessageType.DialogComplete, OnDialogCompleted, ListenerPriority.LowLevel);
        }

        private void Start()
        {
            MusicController.Instance.EnterToEpisode();
            SaveManager.PlayerSaveController.Save();
            SaveManager.MapSaveController.Save();
        }

        private void OnDisable()
        {
            LeanTouch.OnFingerTap -= OnTap;
            // During teardown the singletons may already be gone, so each is null-checked before
            // listeners are removed.
            if (MessagingSystem.Instance != null)
            {
                MessagingSystem.Instance.RemoveListener(MessageType.SpalashScreeOpen, MessageHandler, ListenerPriority.LowLevel);
                MessagingSystem.Instance.RemoveListener(MessageType.DialogNothingToShow, OnDialogCompleted, ListenerPriority.LowLevel);
                MessagingSystem.Instance.RemoveListener(MessageType.DialogComplete, OnDialogCompleted, ListenerPriority.LowLevel);
            }

            if (QuestController.Instance != null && QuestController.Instance.QuestManager != null)
            {
                QuestController.Instance.QuestManager.OnSelectedQuestChanged -= QuestSelectedQuestChanged;
            }

            _sessionFirstEpisodeOpen = false;
        }

        /// <summary>
        /// Handles two message types. DialogNothingToShow always goes on to stabilize the levels.
        /// DialogComplete goes on only when the finished dialog is found and its activation type is
        /// EnterToEpisode. Returns false on every path.
        /// </summary>
        private bool OnDialogCompleted(IMessage message)
        {
            if (message.Type == MessageType.DialogComplete)
            {
                DialogCompleteMessage msg = (DialogCompleteMessage)message;
                Dialogs.Dialog dialogById = DialogsController.Instance.FindDialogById(msg.DialogId);
                if (dialogById == null ||
                    dialogById.ActivationType != MessageType.EnterToEpisode)
                {
                    return false;
                }
            }

            foreach (var levelController in _levelControllers)
            {
                // Each level view may start its pending complete-level animation now that the
                // entry dialog is out of the way.
                levelController.Value.OnEpisodeStabilized();
            }

            if (_sessionFirstEpisodeOpen)
            {
                if (Shared.Scripts.Game.MapManager.DailyChest.IsReadyToOpen())
                {
                    Shared.Scripts.Game.MapManager.DailyChest.TryCollectReward();
                }
            }

            return false;
        }

        private void OnTap(LeanFinger finger)
        {
            // Taps that land on UI are ignored, so only taps on the world map reach the raycast.
            if (finger.IsOverGui)
            {
                return;
            }
            // Only colliders on the MapLevel layer are hit. GetComponentInParent finds the
            // controller on the hit object or on one of its ancestors.
            if (Physics.Raycast(finger.GetRay(), out RaycastHit hit, Mathf.Infinity, TouchHelper.LayerMaskByName("MapLevel")))
            {
                LevelController selectedLevel = hit.transform.GetComponentInParent<LevelController>();

                if (selectedLevel == null)
                {
                    return;
                }

                // The camera move and the tap animation happen for every tapped level, whether or
                // not it can be played.
                ScrollableCamera.MoveCameraToTarget(selectedLevel.View.IconAnchorTransform, null);
                selectedLevel.View.PlayTapAnimation();

                if (selectedLevel.HouseModel.IsAllowedToPlay())
                {
                    RuntimeManager.PlayOneShot("event:/UI/button_press");
                    SelectLevel(selectedLevel.HouseModel);
                } else
                {
                    // Non-playable houses show a popup explaining why they are Closed or Blocked.
                    StartCoroutine(selectedLevel.ShowPopup());
                }
            }
        }

        /// <summary>
        /// Runs on SpalashScreeOpen. It queues an OpenEpisodeMessage carrying this episode's id,
        /// then sends the selected quest, if any, to its target.
        /// </summary>
        private bool MessageHandler(IMessage message)
        {
            
            MessagingSystem.Instance.EnqueueMessage(new OpenEpisodeMessage(_episodeId), 0);

            if (QuestController.Instance.QuestManager.SelectedQuest != null)
            {
                QuestController.Instance.QuestManager.SelectedQuest.GoToTarget(this);
            }
            return false;
        }

        private void QuestSelectedQuestChanged(Quest quest)
        {
            // A null quest means there is no selection to follow. When a quest is given, the
            // manager's current SelectedQuest is used rather than the argument.
            if (quest == null)
            {
                return;
            }

            if (QuestController.Instance.QuestManager.SelectedQuest != null)
            {
                QuestController.Instance.QuestManager.SelectedQuest.GoToTarget(this);
            }
        }

        private IEnumerator DeactivateCursorAndShowPanel(HouseModel level)
        {
            _canShowLevelStartModal = false;
            // The 0.25-second wait happens after the gate is closed, so taps during the wait are
            // rejected by SelectLevel.
            yield return new WaitForSeconds(0.25f);
            StartLevelModal.Open(level, true, result => { _canShowLevelStartModal = true; });
        }

        private void SelectLevel(HouseModel houseModel)
        {
            // Playability is checked again here, because the gate may still be closed while an
            // earlier modal is open.
            if (!houseModel.IsAllowedToPlay() || !_canShowLevelStartModal)
            {
                return;
            }
            // Clearing this lets LevelController.ContinueCompleteLevelAnimation move the camera to
            // the next house later.
            ScrollableCamera.SkipMoveCameraToNextLevel = false;

            // The episode id comes from the house's own settings, not from this controller's
            // _episodeId.
            SceneManager.CurrentEpisodeId = houseModel.Settings.EpisodeId;
            StartCoroutine(DeactivateCursorAndShowPanel(houseModel));
        }
    }
}
