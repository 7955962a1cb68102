using Welvalin.App.Server.Teldevel.Heplers;

namespace Welvalin.App.Server.Teldevel.Interfaces
{
    public interface ILocalDataManager
    {
        Identifiers Identifiers { get; }

        void ConnectFb(string userId, string accessToken);

        void DisconnectFb();

        bool IsFbConnected();

        string GetFbUserId();

        string GetFbAccessToken();

        string GetAuthId();

        void SetAuthId(string newAuthId);

        string GetToken();

        void SetToken(string newToken);

        string GetSupportId();

        void SetSupportId(string newSupportId);

        string GetGameCenterId();

        bool IsGameCenterConnected();

        string GetGooglePlayId();

        void SetGooglePlayId(string newGooglePlayId);

        bool IsGooglePlayConnected();

        bool IsRegisteredUser();

        string GetVersion();

        void ResetSavedLocalData();
    }
}
