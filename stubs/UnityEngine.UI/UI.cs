// Stands in for Unity UI (UnityEngine.UI): Button (press), Selectable, Slider, ScrollRect, Image, Graphic and the layout components, keeping plain state.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color _color = Color.white;

        public Color color
        {
            get => _color;
            set => _color = value;
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private float _fillAmount = 1f;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }

        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool _interactable = true;

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => _onClick;

        public bool Press()
        {
            if (!isActiveAndEnabled || !interactable)
            {
                return false;
            }
            Messages.Guard(_onClick.Invoke);
            return true;
        }

        public void OnPointerClick(PointerEventData eventData) => Press();
    }

    public class Slider : Selectable
    {
        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private float _value;

        public float minValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                this.value = _value;
            }
        }

        public float maxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                this.value = _value;
            }
        }

        public float value
        {
            get => _value;
            set => _value = Mathf.Clamp(value, _minValue, _maxValue);
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform _content;
        [SerializeField] private bool _vertical = true;
        [SerializeField] private ScrollRectEvent _onValueChanged = new ScrollRectEvent();
        private float _verticalNormalizedPosition = 1f;

        public RectTransform content => _content;

        public bool vertical
        {
            get => _vertical;
            set => _vertical = value;
        }

        public Vector2 velocity { get; set; }

        public ScrollRectEvent onValueChanged => _onValueChanged;

        public float verticalNormalizedPosition
        {
            get => _verticalNormalizedPosition;
            set
            {
                value = Mathf.Clamp01(value);
                if (value == _verticalNormalizedPosition)
                {
                    return;
                }
                _verticalNormalizedPosition = value;
                _onValueChanged.Invoke(new Vector2(0f, value));
            }
        }
    }

    public class LayoutElement : MonoBehaviour
    {
        [SerializeField] private float _preferredWidth = -1f;
        [SerializeField] private float _preferredHeight = -1f;

        public float preferredWidth
        {
            get => _preferredWidth;
            set => _preferredWidth = value;
        }

        public float preferredHeight
        {
            get => _preferredHeight;
            set => _preferredHeight = value;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : MonoBehaviour
    {
        [SerializeField] private float _spacing;

        public float spacing => _spacing;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
