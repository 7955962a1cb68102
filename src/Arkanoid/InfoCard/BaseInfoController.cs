/*
 * Base for info-card panels: Open fills the image and localized name and description from a
 * BaseInfo, shows the panel and pauses the level through OnOpen. Close records the card as shown,
 * saves the player, hides the panel and, through OnClose, unpauses and runs the callback handed to
 * Open.
 */
using System;
using Welvalin.ArkanoidLevel.InfoCard;
using static Welvalin.Shared.Scripts.Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Arkanoid.InfoCard
{
    public abstract class BaseInfoController : MonoBehaviour
    {
        [SerializeField]
        protected Image Image;
        [SerializeField]
        protected TextMeshProUGUI Name;
        [SerializeField]
        protected TextMeshProUGUI Description;
        
        BaseInfo _info;

        Level _level;

        System.Action _onClose;

        public Level Level => _level ?? (_level = FindObjectOfType<Level>());

        public abstract void Show();

        protected virtual void OnOpen()
        {
            Level.Pause();
        }

        protected void Open(BaseInfo info, System.Action onClose = null)
        {
            _info = info;

            _onClose = onClose;

            gameObject.SetActive(true);
            
            Image.sprite = _info.Image;
            Name.text = I2.Loc.ScriptLocalization.Get(_info.NameLocalizationKey);
            Description.text = I2.Loc.ScriptLocalization.Get(_info.DescriptionLocalizationKey);

            OnOpen();
        }
        
        protected virtual void OnClose()
        {
            // Unpauses only if the level is still paused, leaving a level already unpaused
            // untouched.
            if (Level.Paused)
                Level.Unpause();

            if (_onClose != null)
            {
                _onClose();   
            }
        }

        public virtual void Close()
        {
            // Close before any Open does nothing, so no card is recorded and no callback runs.
            if (_info == null)
                return;
            
            Player.AddShowedInfoCard(_info);
            
            SaveManager.PlayerSaveController.Save();
            
            gameObject.SetActive(false);
            OnClose();
        }
        
    }
}
