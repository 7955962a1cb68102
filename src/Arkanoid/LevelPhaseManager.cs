/*
 * Reacts to phase changes of the serialized Level, subscribing in OnEnable and unsubscribing in
 * OnDisable. Intro flies the camera out of the cave, Win leads to the victory comix effect and a
 * winning end-level panel, and Loose offers the buy-turn panel. The combo bar found in Start only
 * lengthens the win delays while its animation plays.
 */
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Utils;
using Welvalin.UI.Arkanoid.Combo;
using System;
using System.Collections;
using UnityEngine;

namespace Welvalin.Arkanoid
{
    public class LevelPhaseManager : MonoBehaviour
    {
        [SerializeField]
        private Level _level;
        private ComboBarController _comboBarController;

        /// <summary>
        /// Never reset, so the Win phase is handled at most once per component instance.
        /// </summary>
        private bool _isWinManaged;


        private void OnEnable()
        {
            _level.OnLevelPhaseChanged += LevelOnOnLevelPhaseChanged;
        }

        private void Start()
        {
            _comboBarController = FindObjectOfType<ComboBarController>();
        }

        private void OnDisable()
        {
            _level.OnLevelPhaseChanged -= LevelOnOnLevelPhaseChanged;
        }

        private void LevelOnOnLevelPhaseChanged(LevelPhase levelPhase)
        {
            // Phases other than these three are ignored here.
            switch (levelPhase)
            {
                case LevelPhase.Intro:
                    ManageIntroPhase();
                    break;

                case LevelPhase.Win:
                    ManageWinPhase();
                    break;

                case LevelPhase.Loose:
                    ManageLoosePhase();
                    break;
            }
        }

        private void ManageIntroPhase()
        {
            // With a boss on the level the camera flies out at once; otherwise the king's laugh
            // runs first and the flight is its completion callback.
            if (_level.HouseModel.HasBossOnCurrentLevel())
                CameraFlyFromCave();
            else
                _level.KingDecoration
                    .StartLaugh(CameraFlyFromCave);
        }

        private void ManageWinPhase()
        {
            if (_isWinManaged)
                return;
            _isWinManaged = true;

            // FindObjectOfType can return null, so a missing combo bar counts as no animation.
            bool hasComboAnimation = _comboBarController != null && _comboBarController.IsPlayingAnimation;

            if (_level.HouseModel.HasBossOnCurrentLevel())
            {
                // With a boss, the victory effect goes straight to the message queue with delay 3
                // during a combo animation, else 2.
                ShowVictoryComixEffect(hasComboAnimation ? 3 : 2);
            }
            else
            {
                // Without a boss the chain is: wait 1.5 or 0.7 seconds, fly to the cave, play the
                // king's user-win, then show the victory effect with delay 1.2.
                StartCoroutine(
                    CameraFlyToCave(
                        delay: hasComboAnimation ? 1.5f : 0.7f,
                        onFlyToCaveFinished: () => { StartKingUserWin(); }
                    )
                );
            }
        }

        private void ManageLoosePhase()
        {
            var panelsManager = MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance;
            var buyTurnPanel = (BuyBallPanel.BuyTurnPanel)panelsManager.GetPanel(Welvalin.Shared.Scripts.Enums.ModalPanelType.BuyTurnPanel);
            // The first callback ignores its argument, adds a ball and returns to SelectBall; the
            // second marks the game lost and shows the end-level panel as a loss.
            buyTurnPanel.Init(_ =>
            {
                _level.IncreaseBallCount();
                _level.LevelPhase = LevelPhase.SelectBall;
            }, () =>
            {
                _level.GameLost();
                var endLevelPanel = (EndLevelPanel.EndLevelPanel)panelsManager.GetPanel(Welvalin.Shared.Scripts.Enums.ModalPanelType.EndLevel);
                endLevelPanel.Init(isWin: false);
                panelsManager.ShowPanel(endLevelPanel, null);
            });
            // Init runs before ShowPanel so the panel has both callbacks when it appears.
            panelsManager.ShowPanel(buyTurnPanel, null);
        }

        void StartKingUserWin()
        {
            _level.KingDecoration.StartUserWin(() => { ShowVictoryComixEffect(1.2f); });
        }

        private void CameraFlyFromCave()
        {
            _level.FlyingCameraController.FlyFromCave();
        }

        /// <summary>
        /// WaitForSeconds counts scaled game time, so a changed time scale stretches or shortens
        /// this delay.
        /// </summary>
        private IEnumerator CameraFlyToCave(float delay, Action onFlyToCaveFinished)
        {
            yield return new WaitForSeconds(delay);
            _level.FlyingCameraController.FlyToCave(onFlyToCaveFinished);
        }

        /// <summary>
        /// Queued as a ComixEffect message so it does not overlap other level messages.
        /// </summary>
        private void ShowVictoryComixEffect(float delay = 0)
        {
            _level.LevelMessagesManager.Show(LevelMessageType.ComixEffect,
                action: onComplete =>
                {
                    _level.ComixEffectManager.ShowVictory(() =>
                        {
                            var endLevelPanel = (EndLevelPanel.EndLevelPanel)MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance
                                .GetPanel(Welvalin.Shared.Scripts.Enums.ModalPanelType.EndLevel);
                            endLevelPanel.Init(isWin: true);
                            MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(endLevelPanel, null);

                            // Called after the end panel is shown; it releases the message queue
                            // for the next message.
                            onComplete();
                        },
                        delay);
                }
            );
        }
    }
}
