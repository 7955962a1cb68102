namespace Welvalin.Tutorial.Behaviour
{
    public interface ITutorialBehaviour
    {
        TutorialType Type { get; }

        void Init(TutorialInfo info);

        void Update();

        void Complete();

        void OnAfterComplete(TutorialInfo info);
    }
}
