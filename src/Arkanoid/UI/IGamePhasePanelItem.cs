namespace Welvalin.Arkanoid.UI
{
    public interface IGamePhasePanelItem
    {
        bool CanBeOpened { get; }

        void Open();

        void Close();
    }
}
