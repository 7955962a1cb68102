using Welvalin.FlyingResources;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;

namespace Welvalin.Map.InteractionObjects.Controllers
{
    public class FarmController : InteractionObjectBaseController
    {
        private GeneratedResourcesIcon _generatedResourcesIcon;

        private FarmObject Farm
        {
            get { return (FarmObject) Model; }
        }

        private void Update()
        {
            var isIconVisible = Farm.IsWorking() && Farm.IsMinimumGenerated();
            if (_generatedResourcesIcon == null)
            {
                if (!isIconVisible)
                {
                    return;
                }
                _generatedResourcesIcon = CreateIcon(EpisodeSceneController.EpisodeConfig.GeneratedResourcesIcon);
                _generatedResourcesIcon.Init(this, Farm);
            }

            _generatedResourcesIcon.gameObject.SetActive(isIconVisible);
            _generatedResourcesIcon.UpdateView();
        }

        public void CollectResources()
        {
            var resourcesCount = Farm.GetGeneratedResourcesCount();
            Farm.CollectGeneratedResources();
            MonoSingleton<FlyingResourcesManager>.Instance.Spawn(resourcesCount, Farm.GetSettings().ResourceType, IconAnchor);
            Game.SaveManager.SaveAll();
        }
    }
}
