using System;
using Facebook.Unity;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Services
{
    public class FacebookService : MonoSingleton<FacebookService>
    {
        private static readonly string[] ReadPermissions = {"public_profile", "user_gender", "user_birthday"};

        protected override void Awake()
        {
            base.Awake();
            Activate();
        }

        public void Activate()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
                return;
            }

            FB.Init(FB.ActivateApp);
        }

        public bool IsAvailable()
        {
            return FB.IsInitialized;
        }

        public void Login(Action<AccessToken> onLoggedIn)
        {
            FB.LogInWithReadPermissions(ReadPermissions, result =>
            {
                if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
                {
                    Debug.Log("[Facebook]: login failed: " + result.Error);
                    return;
                }

                onLoggedIn(result.AccessToken);
            });
        }

        public void CollectUserData(Action<IGraphResult> onCollected)
        {
            FB.API("/me?fields=gender,birthday", HttpMethod.GET, result =>
            {
                if (string.IsNullOrEmpty(result.Error))
                {
                    onCollected(result);
                }
            });
        }
    }
}
