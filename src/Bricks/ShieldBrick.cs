/*
 * A brick with a directional shield whose body and shield transforms face one of four orientations
 * taken from its brick config. The orientation is applied on enable and on recovery, and
 * ExecuteInEditMode makes OnEnable apply it in the editor too. Rotate steps it from South to West,
 * North, East and back to South. Destruction disables the shield collider, and when the animator
 * reports the end of the destroy animation, the deferred destroy coroutine starts.
 */
using Welvalin.Bricks.Animations;
using Welvalin.Shared.Scripts.Save.Configs;
using UnityEngine;

namespace Welvalin.Bricks
{
    [ExecuteInEditMode]
    public sealed class ShieldBrick : Brick
    {
        [SerializeField]
        private Transform _bodyTransform;
        [SerializeField]
        private Transform _shieldTransform;
        [SerializeField]
        private Collider _shieldCollider;

        private ShieldOrientation _orientation;

        protected override BrickCategory Category => BrickCategory.Shield;

        public ShieldOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                _orientation = value;
                // Both transforms first reset to 180 degrees about y, the North rotation, so a
                // value outside the four cases ends up facing North.
                _bodyTransform.rotation = Quaternion.Euler(0, 180, 0);
                _shieldTransform.rotation = Quaternion.Euler(0, 180, 0);

                switch (_orientation)
                {
                    case ShieldOrientation.South:
                        // These are world rotations, so a parent's rotation does not change where
                        // the shield faces.
                        _bodyTransform.rotation = Quaternion.Euler(0, 0, 0);
                        _shieldTransform.rotation = Quaternion.Euler(0, 0, 0);
                        break;
                    case ShieldOrientation.West:
                        _bodyTransform.rotation = Quaternion.Euler(0, 90, 0);
                        _shieldTransform.rotation = Quaternion.Euler(0, 90, 0);
                        break;
                    case ShieldOrientation.East:
                        _bodyTransform.rotation = Quaternion.Euler(0, -90, 0);
                        _shieldTransform.rotation = Quaternion.Euler(0, -90, 0);
                        break;
                    case ShieldOrientation.North:
                        _bodyTransform.rotation = Quaternion.Euler(0, 180, 0);
                        _shieldTransform.rotation = Quaternion.Euler(0, 180, 0);
                        break;
                }


            }
        }

        protected override void PlayDestroy()
        {
            base.PlayDestroy();
            _shieldCollider.enabled = false;
        }

        public override void Recovery()
        {
            // Orientation and the shield collider are restored before the base recovery runs.
            Orientation = BrickConfig.ShieldOrientation;
            _shieldCollider.enabled = true;
            base.Recovery();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The cast assumes the animator is a ShieldBrickAnimator; OnDisable removes the same
            // handler.
            ShieldBrickAnimator anim = (ShieldBrickAnimator)BrickAnimator;
            anim.BrickDestroyEnd += StartDefferedDestroy;
            Orientation = BrickConfig.ShieldOrientation;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            ShieldBrickAnimator anim = (ShieldBrickAnimator)BrickAnimator;
            anim.BrickDestroyEnd -= StartDefferedDestroy;
        }

        private void StartDefferedDestroy()
        {
            StartCoroutine(DefferedBrickDestroy());
        }

        public void Rotate()
        {
            // A value outside the four cases is left unchanged.
            switch (Orientation)
            {
                case ShieldOrientation.South:
                    Orientation = ShieldOrientation.West;
                    break;
                case ShieldOrientation.West:
                    Orientation = ShieldOrientation.North;
                    break;
                case ShieldOrientation.North:
                    Orientation = ShieldOrientation.East;
                    break;
                case ShieldOrientation.East:
                    Orientation = ShieldOrientation.South;
                    break;
            }
        }
    }
}
