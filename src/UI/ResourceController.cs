using TMPro;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.UI
{
    public class ResourceController : MonoBehaviour
    {
        [SerializeField] private GameObject _panel;
        [SerializeField] private TextMeshProUGUI _coinText;
        [SerializeField] private TextMeshProUGUI _crystalText;
        [SerializeField] private TextMeshProUGUI _elixirText;
        [SerializeField] private TextMeshProUGUI _woodText;

        public void Show(bool updateCounters)
        {
            _panel.SetActive(true);
            if (updateCounters)
            {
                UpdateCounters();
            }
        }

        public void Hide()
        {
            _panel.SetActive(false);
        }

        private void OnEnable()
        {
            Player.OnResourceCountChanged += OnResourceCountChanged;
            UpdateCounters();
        }

        private void OnDisable()
        {
            if (Player != null)
            {
                Player.OnResourceCountChanged -= OnResourceCountChanged;
            }
        }

        private void OnResourceCountChanged(ResourceType type, int delta)
        {
            UpdateCounters();
        }

        private void UpdateCounters()
        {
            _coinText.text = Player.Coin.ToString();
            _crystalText.text = Player.Crystal.ToString();
            _elixirText.text = Player.Elixir.ToString();
            _woodText.text = Player.Wood.ToString();
        }
    }
}
