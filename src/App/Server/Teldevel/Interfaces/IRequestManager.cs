namespace Welvalin.App.Server.Teldevel.Interfaces
{
    public interface IRequestManager
    {
        ILocalDataManager LocalDataManager { get; }

        string EndPoint { get; }

        bool DisableServerRequests { get; }

        string ChangingSupportIdTo { get; set; }

        string GetApiKey();

        void NewVersionRevealed(string appVersion, string storeUrl);

        void AnotherPlayerSaveRevealed();

        TRequest GetRequest<TRequest>();
    }
}
