// Stands in for TextMesh Pro (TMPro): UI and world-space text components that keep their text (rich-text tags included), colour and font size.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string _text = string.Empty;
        [SerializeField] private float _fontSize = 36f;

        public string text
        {
            get => _text;
            set => _text = value;
        }

        public float fontSize
        {
            get => _fontSize;
            set => _fontSize = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
