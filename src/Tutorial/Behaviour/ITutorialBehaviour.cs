namespace Welvalin.Tutorial.Behaviour
{
    public interface ITutorialBehaviour
    {
        void Init(TutorialInfo info);

        void OnAfterComplete(TutorialInfo info);
    }
}
