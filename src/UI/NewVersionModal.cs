/*
 * Shows an update prompt when the requests manager reports a newer app version; its button opens
 * the store URL from that report. The handler is attached on enable and removed on disable, so
 * reports are acted on only while this object is enabled.
 */
using Welvalin.Shared.Utils;
using Welvalin.App.Server.Managers;
using Welvalin.App.Server.Teldevel.Requests;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI
{
    public class NewVersionModal : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Transform _panel;

        private CheckVersionRequest _request;
        private string _storeUrl;
        private bool _buttonClicked;

        public void Init(string newVersion, string storeUrl)
        {
            _storeUrl = storeUrl;
            _buttonClicked = false;

            _button.onClick.RemoveAllListeners();
            // The URL opens once per Init; later clicks are ignored until the next report rewires
            // the button.
            _button.onClick.AddListener(() =>
            {
                if (_buttonClicked)
                {
                    return;
                }
                
                Application.OpenURL(_storeUrl);
                _buttonClicked = true;
            });
        }

        public void Show()
        {
            _panel.gameObject.SetActive(true);
        }
        
        public void Hide()
        {
            _panel.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            MonoSingleton<RequestsManager>.Instance.OnNewAppVersionRevealed += CheckVersionRequestOnOnNewVersionRevealed;
        }

        private void OnDisable()
        {
            if (MonoSingleton<RequestsManager>.Instance != null)
            {
                MonoSingleton<RequestsManager>.Instance.OnNewAppVersionRevealed -= CheckVersionRequestOnOnNewVersionRevealed;
            }
        }

        /// <summary>
        /// Each report stores the newest store URL and shows the panel again, even if it is already
        /// open.
        /// </summary>
        private void CheckVersionRequestOnOnNewVersionRevealed(string newVersion, string storeUrl)
        {
            Init(newVersion, storeUrl);
            Show();
        }
    }
}
