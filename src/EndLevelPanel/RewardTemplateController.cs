/*
 * Chooses the end-of-level reward layout that fits how many resource types were collected. Init
 * hides each template whose ResourcesCount differs from that number and initialises every matching
 * one, and PlayAnimation plays the one stored, if any.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts.Enums;
using UnityEngine;

namespace Welvalin.EndLevelPanel
{
    public class RewardTemplateController : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        private RewardTemplate[] _rewardTemplates;

        private RewardTemplate _activeRewardTemplate;

        #endregion


        #region Public

        public void Init(Dictionary<ResourceType, int> collectedResources, InteractionObjectConsumable consumable)
        {
            // Only entries above zero count. For example, amounts 3, 0 and 1 give 2, which selects
            // templates with two slots.
            var countOfCollectedResourceTypes = collectedResources.Count(x => x.Value > 0);

            for (var i = 0; i < _rewardTemplates.Length; i++)
            {
                if (_rewardTemplates[i].ResourcesCount() == countOfCollectedResourceTypes)
                {
                    // If several match, all are initialised and none are hidden, but only the last
                    // is kept for PlayAnimation.
                    _activeRewardTemplate = _rewardTemplates[i];
                    _activeRewardTemplate.Init(collectedResources, consumable);
                }
                else
                {
                    _rewardTemplates[i].gameObject.SetActive(false);
                }
            }
        }


        public void PlayAnimation()
        {
            if (_activeRewardTemplate != null)
            {
                _activeRewardTemplate.Play();
            }
        }

        #endregion
    }
}
