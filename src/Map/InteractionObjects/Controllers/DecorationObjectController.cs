namespace Welvalin.Map.InteractionObjects.Controllers
{
    public class DecorationObjectController : InteractionObjectBaseController
    {
    }
}
