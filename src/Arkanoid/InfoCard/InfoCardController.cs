/*
 * Routes level events to the separate info-card controllers. OnEnable finds the Level and
 * subscribes to the flying camera's ready event and to the bonus-appeared and resource-appeared
 * messages. When the camera is ready, the brick, level-object and ball cards are requested. Each
 * message triggers its own card. Spell cards start from outside through OnSpellActivation.
 * OnDisable removes the subscriptions that OnEnable made.
 */
using System;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    public class InfoCardController : MonoBehaviour
    {
        [SerializeField] private SpellInfoController _spellInfoController;
        [SerializeField] private BrickInfoController _brickInfoController;
        [SerializeField] private BonusInfoController _bonusInfoController; 
        [SerializeField] private BallInfoController _ballInfoController; 
        [SerializeField] private LevelObjectInfoController _levelObjectInfoController; 
        [SerializeField] private ResourceInfoController _resourceInfoController; 

        /// <summary>
        /// Set in OnEnable and used by OnDisable and the camera handler, so both depend on OnEnable
        /// having found a Level.
        /// </summary>
        private Level _level;
        
        /// <summary>
        /// The callback goes to the spell controller. That controller calls it when its card
        /// closes, or at once when no unseen card matches the category.
        /// </summary>
        public void OnSpellActivation(SpellCategory spellCategory, Action onCloseOrNotFound)
        {
            _spellInfoController.Init(spellCategory, onCloseOrNotFound);
            _spellInfoController.Show();
        }

        private void OnEnable()
        {
            _level = FindObjectOfType<Level>();
           _level.FlyingCameraController.OnCameraReady += FlyingCameraControllerOnOnCameraReady;
           MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.BonusAppeared, BonusAppearedHandler, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.ResourceAppeared, ResourceAppearedHandler, ListenerPriority.MiddleLevel);
        }

        private bool BonusAppearedHandler(IMessage message)
        {
            // The cast holds because this handler is registered only for BonusAppeared. Any other
            // message type arriving here would throw InvalidCastException.
            Welvalin.EventSystem.Messages.LevelMessages.BonusAppearedMessage bonusMessage = (Welvalin.EventSystem.Messages.LevelMessages.BonusAppearedMessage) message;
            _bonusInfoController.Init(bonusMessage.BonusMode);
            _bonusInfoController.Show();
            return false;
        }
        
        private bool ResourceAppearedHandler(IMessage message)
        {
            _resourceInfoController.Show();
            return false;
        }
        
        private void FlyingCameraControllerOnOnCameraReady()
        {
            _brickInfoController.Init(_level.GetBricks());
            _brickInfoController.Show();
            _levelObjectInfoController.Show();
            _ballInfoController.Show();
        }

        private void OnDisable()
        {
            _level.FlyingCameraController.OnCameraReady -= FlyingCameraControllerOnOnCameraReady;
            
            // Guarded because the singleton instance can already be null when this component is
            // disabled.
            if (MonoSingleton<MessagingSystem>.Instance != null)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.BonusAppeared, BonusAppearedHandler, ListenerPriority.MiddleLevel);
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.ResourceAppeared, ResourceAppearedHandler, ListenerPriority.MiddleLevel);
            }
        }
    }
}
