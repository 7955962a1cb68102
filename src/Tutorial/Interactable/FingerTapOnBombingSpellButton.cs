using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Tutorial.Interactable
{
    public class FingerTapOnBombingSpellButton : InteractableObjectBase
    {
        private Button _button;

        public void SetButton(Button button, Transform target)
        {
            _button = button;
            transform.position = target.position;
            _button.onClick.AddListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            _button.onClick.RemoveListener(OnButtonClick);
            Complete();
        }
    }
}
