/*
 * Shows an audio toggle's on or off state by swapping the sprite of one image, and exposes its
 * button so a controller can attach click handlers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Settings
{
    public class AudioButtonView : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private Sprite _statusOn;
        [SerializeField] private Sprite _statusOff;
        [SerializeField] private Button _button;


        public Button Button => _button;

        public void UpdateView(bool isOn)
        {
            _image.sprite = isOn ? _statusOn : _statusOff;
        }
    }
}
