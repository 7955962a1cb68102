// Stands in for Google Play Games (GooglePlayGames): PlayGamesPlatform is the local game service (UnityEngine.SocialPlatforms.Local) that Activate makes the active platform; BasicApi, which src imports, holds only the sign-in status enum.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();

        protected override string Name => "GooglePlayGames";

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            Instance.Log("activated");
            return Instance;
        }

        // A new start of the game: nobody signed in, nothing loaded from the service yet.
        internal static void Reset() => Instance = new PlayGamesPlatform();
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum SignInStatus
    {
        Success
    }
}
