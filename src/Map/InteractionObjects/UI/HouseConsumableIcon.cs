/*
 * Places a consumable icon on the episode world-space canvas at a world position, where callers
 * can move it later.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class HouseConsumableIcon : MonoBehaviour
    {
        [SerializeField] private Image _image;
        private Canvas _worldSpaceCanvas;

        public void Init(InteractionObjectConsumable consumable, Vector3 position)
        {
            var sprite = SpriteManager.Instance.LoadSprite(consumable, true);

            // Without a loaded sprite, the image keeps whatever sprite it already had.
            if (sprite != null) _image.sprite = sprite;
            SetPositionAndParent(position, WorldSpaceCanvas.transform);
        }
        
        public Canvas WorldSpaceCanvas
        {
            // Found by tag on first access and cached for later calls.
            get { return _worldSpaceCanvas ?? (_worldSpaceCanvas = GameObject.FindGameObjectWithTag("EpisodeWorldSpaceCanvas").GetComponent<Canvas>()); }
        }

        public void UpdatePosition(Vector3 position)
        {
            transform.position = position;
        }

        private void SetPositionAndParent(Vector3 position, Transform parent)
        {
            transform.SetParent(parent);
            transform.position = position;
            // SetParent keeps the world transform by default, so the local scale and rotation are
            // reset afterwards to sit unscaled and unrotated in the canvas.
            transform.localScale = Vector3.one;
            transform.localEulerAngles = Vector3.zero;
        }
    }
}
