namespace Welvalin.Map.InteractionObjects.Models
{
    public interface IInteractionObject
    {
    }
}
