/*
 * Shows the energy needed to start a level, colored by whether the player currently has that much
 * energy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.UI.StartLevelPopUp
{
    public class BallsCountIcon : MonoBehaviour
    {
        [SerializeField] private Sprite _enoughSprite;
        [SerializeField] private Sprite _notEnoughSprite;
        [SerializeField] private TextMeshProUGUI _neededBallsCountText;
        [SerializeField] private Color _enoughEnergyColor;
        [SerializeField] private Color _notEnoughEnergyColor;
        private void OnEnable()
        {
        }

        public void Init(int energyCost)
        {
            _neededBallsCountText.text = energyCost.ToString();
            // Player.IsEnoughEnergyToStartLevel decides the color, so it reflects energy at the
            // moment Init runs.
            bool isEnoughEnergy = Player.IsEnoughEnergyToStartLevel(energyCost);
            _neededBallsCountText.color = isEnoughEnergy ? _enoughEnergyColor : _notEnoughEnergyColor;
        }
    }
}
