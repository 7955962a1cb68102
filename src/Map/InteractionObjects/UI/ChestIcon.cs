/*
 * Keeps the AdvChest button in step with the chest: a countdown while it charges, a localized
 * label with particles once it is ready, and a fresh countdown after collection. Start picks the
 * initial state and subscribes to OnCollected, Update polls the remaining seconds, and OnDestroy
 * unsubscribes.
 */
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.InteractionObjects.Models;
using static Welvalin.Shared.Scripts.Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class ChestIcon : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _timer;
        [SerializeField]
        private Button _button;
        [SerializeField]
        private ParticleSystem _readyStateParticles;

        private ChestController _chestController;
        private AdvChestObject _chest;
        private int _previousTimerValue;
        private bool _isTicking;

        private void Awake()
        {
            // A sentinel that differs from any first reading of 0 or more, so the first
            // UpdateTimer always writes the label.
            _previousTimerValue = -1;
        }

        private void Start()
        {
            _chest = MapManager.AdvChest;
            _chest.OnCollected += OnChestCollected;
            _button.gameObject.SetActive(_chest.IsAvalilable());
            if (_chest.IsAvalilable())
            {
                ShowButton();
                // Charging means the countdown runs with no particles; otherwise the chest is
                // ready and shows the label and particles.
                if (_chest.SecondsToChestReady() > 0)
                {
                    ShowTimer();
                    UpdateTimer();
                    HideParticles();
                }
                else
                {
                    HideTimer();
                    ShowParticles();
                }
            }
            else
            {
                HideButton();
                HideTimer();
                HideParticles();
            }
        }

        private void OnDestroy()
        {
            _chest.OnCollected -= OnChestCollected;
        }

        private void OnChestCollected()
        {
            // Resetting the sentinel forces the new countdown to be written even if its seconds
            // match the last shown value. UpdateTimer returns early here while ticking is off;
            // ShowTimer then turns ticking on and writes the label.
            _previousTimerValue = -1;
            UpdateTimer();
            ShowTimer();
            HideParticles();
        }

        private void ShowButton()
        {
            if (!_button.gameObject.activeSelf)
            {
                _button.gameObject.SetActive(true);
            }
            // Clearing first keeps repeated ShowButton calls from stacking click handlers.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press", Vector3.zero);
                _chest.OpenInterfaceForReward(true);
            });
        }

        private void HideButton()
        {
            if (_button.gameObject.activeSelf)
            {
                _button.gameObject.SetActive(false);
            }
        }

        private void ShowTimer()
        {
            _isTicking = true;
            UpdateTimer();
        }

        private void HideTimer()
        {
            _isTicking = false;
            // Stops the countdown and replaces its text with the localized free-resources label.
            _timer.text = I2.Loc.ScriptLocalization.Main.icon_free_resources;
        }

        private void ShowParticles()
        {
            _readyStateParticles.gameObject.SetActive(true);
        }

        private void HideParticles()
        {
            _readyStateParticles.gameObject.SetActive(false);
        }

        private void Update()
        {
            UpdateTimer();
        }

        private void UpdateTimer()
        {
            if (_chest == null)
            {
                Debug.LogError("Chest in chest icon is null");
                return;
            }
            if (!_isTicking || !_chest.IsAvalilable())
                return;
            int time = _chest.SecondsToChestReady();
            // The text is rebuilt only when the seconds value changes, not every frame.
            if (time == _previousTimerValue)
                return;
            _previousTimerValue = time;
            _timer.text = BaseChestObject.FormatChestTimer(_previousTimerValue, false);
            // Reaching 0 switches to the ready state; because HideTimer clears ticking, later
            // frames stop updating until a collection restarts it.
            if (_previousTimerValue <= 0)
            {
                HideTimer();
                ShowParticles();
            }
        }
    }
}
