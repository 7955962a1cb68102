using Lean.Touch;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Map.InteractionObjects.UI;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Controllers
{
    public class MarketPlaceController : InteractionObjectBaseController
    {
        [SerializeField] private MarketPlaceObjectModal _marketPlaceObjectModal;

        private MarketPlaceExchangeTimeIcon _exchangeTimeIcon;

        protected override void OnEnable()
        {
            base.OnEnable();
            LeanTouch.OnFingerTap += OnTap;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            LeanTouch.OnFingerTap -= OnTap;
        }

        protected override void UpdateView()
        {
            base.UpdateView();
            if (!Model.IsWorking() || _exchangeTimeIcon != null)
            {
                return;
            }
            _exchangeTimeIcon = CreateIcon(EpisodeSceneController.EpisodeConfig.MarketPlaceExchangeTimeIcon);
            _exchangeTimeIcon.Init((MarketPlaceObject) Model);
        }

        private void OnTap(LeanFinger finger)
        {
            if (finger.IsOverGui || !Model.IsWorking())
            {
                return;
            }

            RaycastHit hit;
            if (!Physics.Raycast(finger.GetRay(), out hit) || hit.transform.GetComponentInParent<MarketPlaceController>() != this)
            {
                return;
            }

            _marketPlaceObjectModal.Init(Model);
            PanelsManager.Instance.ShowPanel(_marketPlaceObjectModal);
        }
    }
}
