/*
 * Shows a countdown for an energy recovery slot model. Init subscribes to the model's start and
 * finish events and applies whichever state the model is in now. While the model is cooking,
 * Update reformats the remaining seconds every frame, and OnDisable unsubscribes from the model.
 * Finishing shows the localized "energy full" text and fires the animator's Stop trigger, and each
 * change in the remaining seconds fires Start.
 */
using DG.Tweening;
using I2.Loc;
using Welvalin.Map.CookingSlots.Models;
using Welvalin.Shared.Scripts.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnergyRecoveryTimerView : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _timerText;
    [SerializeField] private Animator _timerAnimator;
    
    private EnergyRecoverySlotModel _model;
    /// <summary>
    /// Gates UpdateTimerText, so once the finish handler has run the "energy full" text stays in
    /// place.
    /// </summary>
    private bool _isInProcess;
    /// <summary>
    /// Last seconds value shown; Start fires only when the value differs from it, so once per
    /// second change rather than every frame.
    /// </summary>
    private int _prevTime;

    public void Init(EnergyRecoverySlotModel cookingSlotModel)
    {
        _model = cookingSlotModel;
        _model.OnStartCooking += ModelOnOnStartCooking;
        _model.OnFinishCooking += ModelOnOnFinishCooking;

        if (_model.IsCooking())
        {
            ModelOnOnStartCooking();
            UpdateTimerText();
        }
        else
        {
            ModelOnOnFinishCooking();
        }
    }

    private void Update()
    {
        if (_model == null || !_model.IsCooking())
            return;
        UpdateTimerText();
    }
    
    private void OnDisable()
    {
        if (_model != null)
        {
            _model.OnStartCooking -= ModelOnOnStartCooking;
            _model.OnFinishCooking -= ModelOnOnFinishCooking;
        }
    }
    
    private void ModelOnOnFinishCooking()
    {
        _timerText.text = ScriptLocalization.Main.energy_full;
        _isInProcess = false;
        _timerAnimator.ResetTrigger("Start");
        _timerAnimator.SetTrigger("Stop");
    }
    
    private void ModelOnOnStartCooking()
    {
        _timerText.text = _model.SecondsToFinishCooking().ToString();
        _isInProcess = true;
    }
    
    private void UpdateTimerText()
    {
        if (!_isInProcess)
            return;

        var totalSeconds = _model.SecondsToFinishCooking();
        var minutes = totalSeconds / 60;
        // Integer arithmetic: 125 seconds gives minutes 2 and seconds 5, shown as "2:05".
        var seconds = totalSeconds - minutes * 60;

        _timerText.text = $"{minutes:0}:{seconds:00}";

        if (_prevTime != totalSeconds)
        {
            _timerAnimator.SetTrigger("Start");
        }
            
        _prevTime = totalSeconds;
    }
}
