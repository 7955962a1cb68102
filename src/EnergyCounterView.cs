/*
 * Shows the player's energy as "current/max" text: Init fills it once and subscribes to both
 * player energy events, each event rewrites it, and OnDisable unsubscribes.
 */
using I2.Loc;
using static Welvalin.Shared.Scripts.Game;
using TMPro;
using UnityEngine;

public class EnergyCounterView : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _energyCounterText;

    public void Init()
    {
        Player.OnEnergyCountIncreased += OnEnergyCountChanged;
        Player.OnEnergyCountDecreased += OnEnergyCountChanged;
        
        UpdateEnergyCountText(Player.GetEnergyCount());
    }

    public void OnEnergyCountChanged(int count)
    {
        UpdateEnergyCountText(count);
    }
    
    protected void OnDisable()
    {
        Player.OnEnergyCountIncreased -= OnEnergyCountChanged;
        Player.OnEnergyCountDecreased -= OnEnergyCountChanged;
    }

    private void UpdateEnergyCountText(int count)
    {
        // The maximum comes from the energy recovery settings; for example, count 3 with MaxAmount
        // 5 shows "3/5".
        _energyCounterText.text = $"{count}/{MapManager.SettingsController.EnergyRecoverySettings.MaxAmount}";
    }
}
