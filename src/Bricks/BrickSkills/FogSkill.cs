/*
 * King-brick skill that covers an area with fog. Activate raises OnStart and starts the fog
 * animation. The animator's mid-animation event asks the FogController singleton to fog the
 * regions of area NextAreaId for _defaultTime seconds. The animation-end event clears IsPlaying
 * and raises OnEnd. Init must run before Activate so that both events are hooked.
 */
using Welvalin.Arkanoid;
using Welvalin.Bricks.Animations;
using Welvalin.Bricks.King;
using Welvalin.Enums;
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.Bricks.BrickSkills
{
    public class FogSkill : SkillBase
    {
#pragma warning disable 0649
        [SerializeField]
        private Area[] _areas;
        [SerializeField]
        private float _defaultTime = 5f;
#pragma warning restore 0649

        private float   _time;

        private KingBrickAnimator _kingBrickAnimator;

        public bool IsPlaying { get; private set; }

        public Area[] Areas
        {
            get { return _areas; }
            set { _areas = value; }
        }

        public int NextAreaId { get; set; }

        public override void Init(KingBrick king)
        {
            _kingBrickAnimator = king.KingBrickAnimator;
            _kingBrickAnimator.OnFogSkillAnimation += OnFogSkillAnimationHandler;
            _kingBrickAnimator.OnFogSkillAnimationEnd += OnFogSkillAnimationEndHandler;
        }

        private void OnFogSkillAnimationHandler()
        {
            // _time is reloaded from the serialized default on every use.
            _time = _defaultTime;
            // A NextAreaId of -1 means no area: the skill ends here without any fog. Any other
            // value must be a valid index into Areas.
            if (NextAreaId == -1)
            {
                IsPlaying = false;
                OnEndEvent();
            }
            else
            {
                FogController.Instance.ActivateFogArea(Areas[NextAreaId].Regions, _time);
                IsPlaying = true;
            }
        }

        private void OnFogSkillAnimationEndHandler()
        {
            IsPlaying = false;
            OnEndEvent();
        }

        public override void Activate()
        {
            OnStartEvent();
            _kingBrickAnimator.ActiveFogSkill();
        }
    }
}
