namespace Welvalin.Map.InteractionObjects.Controllers
{
    public class ObeliskController : InteractionObjectBaseController
    {
    }
}
