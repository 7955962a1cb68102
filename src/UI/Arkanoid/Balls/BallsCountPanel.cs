using TMPro;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Balls
{
    public class BallsCountPanel : MonoBehaviour
    {
        [SerializeField] private GameObject _panel;
        [SerializeField] private TextMeshProUGUI _countLabel;

        private int _maxBalls;

        public bool Showed => _panel.activeSelf;

        public void Initialize(int maxBalls)
        {
            _maxBalls = maxBalls;
            Hide();
        }

        public void Show(int ballsLeft)
        {
            _countLabel.text = ballsLeft + "/" + _maxBalls;
            _panel.SetActive(true);
        }

        public void Hide()
        {
            _panel.SetActive(false);
        }
    }
}
