namespace Welvalin.Map.InteractionObjects.Controllers
{
    public class LevelBlockerController : InteractionObjectBaseController
    {
    }
}
