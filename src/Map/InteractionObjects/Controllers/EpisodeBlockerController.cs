namespace Welvalin.Map.InteractionObjects.Controllers
{
    public class EpisodeBlockerController : InteractionObjectBaseController
    {
    }
}
