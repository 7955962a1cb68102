/*
 * Base visual for a brick. It switches between a normal child object and two damaged ones based on
 * the brick's health ratio, and shows a protective-wall marker whose material follows the brick's
 * wall category. UpdateView is the entry point for health changes and calls the overridable
 * ChangeMaterial, which subclasses may leave empty. The marker is set up each time the brick
 * raises OnAppearance, which is subscribed only while the view is enabled.
 */
using UnityEngine;

namespace Welvalin.Bricks.BrickView
{
    public class BrickView : MonoBehaviour
    {
        [SerializeField]
        private GameObject _normalState;
        
        [SerializeField]
        private GameObject _destroy1State;
        
        [SerializeField]
        private GameObject _destroy2State;
        
        [SerializeField]
        private GameObject _protectiveWallMarker;

        [SerializeField]
        protected BrickHealthBar _healthBar;
        
        [SerializeField]
        private Brick _brick;

        protected Brick Brick
        {
            // Uses the assigned Brick, or else looks up a Brick on this object or its parents on
            // first access.
            get { return _brick ?? (_brick = GetComponentInParent<Brick>()); }
        }

        public virtual BrickHealthBar HealthBar { get { return _healthBar; } }

        private GameObject Marker
        {
            get { return _protectiveWallMarker; }
        }

        public void HideMarker()
        {
            if (Marker != null)
            {
                Marker.SetActive(false);
            }
        }

        public void ShowMarker()
        {
            // Unlike HideMarker, showing also requires the brick to have a wall category.
            if (Marker != null &&
                Brick.BrickConfig.ProtectiveWallCategory != ProtectiveWallCategory.None)
            {
                Marker.SetActive(true);
            }
        }

        protected virtual void OnEnable()
        {
            Brick.OnAppearance += BrickOnOnAppearance;
        }

        protected virtual void Start()
        {
            _destroy1State.SetActive(false);
            _destroy2State.SetActive(false);
            _normalState.SetActive(true);
        }

        protected virtual void OnDisable()
        {
            Brick.OnAppearance -= BrickOnOnAppearance;
        }

        private void BrickOnOnAppearance()
        {
            InitMarker();
        }

        public void UpdateView(Brick brick)
        {
            ChangeMaterial(brick);
        }

        protected virtual void ChangeMaterial(Brick brick)
        {
            // Multiplying by 1f makes this a float division. Example: 5 of 9 health gives about
            // 0.56, below 0.66, so a damaged state is shown.
            var health = brick.Health / (brick.BrickConfig.Health * 1f);

            // At or above 0.66 of full health, only the normal object is visible.
            if (health >= 0.66f)
            {
                _destroy1State.SetActive(false);
                _destroy2State.SetActive(false);
                _normalState.SetActive(true);
            }
            else
            {
                // The normal object stays on, and one of the two damaged objects is chosen at
                // random on each call, so repeated updates below the threshold can switch between
                // them.
                _normalState.SetActive(true);
                if (Random.value < 0.5f)
                {
                    _destroy2State.SetActive(false);
                    _destroy1State.SetActive(true);
                }
                else
                {
                    _destroy1State.SetActive(false);
                    _destroy2State.SetActive(true);
                }
            }
        }

        private void InitMarker()
        {
            // Units tagged BreederBrickUnit2 and bricks with no wall category get no marker.
            // Otherwise this object needs a parent with a Marker/Model child that has a Renderer.
            if (transform.parent.CompareTag("BreederBrickUnit2") || 
                Brick.BrickConfig.ProtectiveWallCategory == ProtectiveWallCategory.None)
            {
                return;
            }

            GameObject model = transform.parent.Find("Marker/Model").gameObject;
            Renderer render = model.GetComponent<Renderer>();
            switch (Brick.BrickConfig.ProtectiveWallCategory)
            {
                case ProtectiveWallCategory.Purple:
                case ProtectiveWallCategory.DarkBlue:
                case ProtectiveWallCategory.Blue:
                case ProtectiveWallCategory.DarkPurple:
                    // Loaded by the enum name, for example Level/Materials/Blue. Categories not
                    // listed keep the model's current material but still show the marker.
                    Material material = Resources.Load("Level/Materials/" + Brick.BrickConfig.ProtectiveWallCategory, typeof(Material)) as Material;
                    render.sharedMaterial = material;
                    break;
            }
            Marker.SetActive(true);
        }
    }
}
