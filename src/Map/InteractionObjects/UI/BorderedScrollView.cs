/*
 * Toggles the top and bottom border images of a scroll view by its scroll position, re-checked
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class BorderedScrollView : MonoBehaviour
    {
        [SerializeField] private Image _topBorder;
        [SerializeField] private Image _bottomBorder;
        private ScrollRect _scrollRect;
        private int _itemsCount;

        public ScrollRect ScrollRect => _scrollRect ?? (_scrollRect = GetComponent<ScrollRect>());

        public void UpdateBorders()
        {
            // The count is taken in OnEnable, so lists with fewer than four children keep both
            // borders hidden until the view is re-enabled.
            if (_itemsCount < 4) return;
            // At 0.5 both borders show; at 0.95, near the top, only the bottom one does.
            if(_topBorder != null) _topBorder.enabled = ScrollRect.verticalNormalizedPosition < 0.9f;
            if(_bottomBorder != null) _bottomBorder.enabled = ScrollRect.verticalNormalizedPosition > 0.1f;
        }

        private void OnEnable()
        {
            _itemsCount = ScrollRect.content.childCount;
            if (_itemsCount < 4)
            {
                if (_topBorder != null) _topBorder.enabled = false;
                if (_bottomBorder != null) _bottomBorder.enabled = false;
            }
            ScrollRect.verticalNormalizedPosition = 1;
        }

        private void Update()
        {
            UpdateBorders();
        }
    }
}
