using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Controllers
{
    public class ChestController : MonoBehaviour
    {
    }
}
