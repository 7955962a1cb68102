// Stands in for the Facebook SDK (Facebook.Unity): a local sign-in that initializes at once and logs in with a locally generated user id and token; every call is logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using StandIns;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    internal sealed class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public class AccessToken
    {
        internal AccessToken(string userId, string tokenString, IEnumerable<string> permissions)
        {
            UserId = userId;
            TokenString = tokenString;
            Permissions = permissions;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; }
        public string TokenString { get; }
        public IEnumerable<string> Permissions { get; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Debug.Log("[Facebook] Init");
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Debug.Log("[Facebook] ActivateApp");

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var random = new System.Random();
            var userId = string.Concat(random.Next(100000, 999999).ToString(CultureInfo.InvariantCulture), random.Next(100000000, 999999999).ToString(CultureInfo.InvariantCulture));
            var token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            AccessToken.CurrentAccessToken = new AccessToken(userId, token, permissions ?? new string[0]);
            Debug.Log("[Facebook] LogInWithReadPermissions(" + string.Join(",", permissions ?? new string[0]) + "): logged in as " + userId);
            var result = new Result { AccessToken = AccessToken.CurrentAccessToken };
            PluginRunner.Post(() => callback?.Invoke(result));
        }

        public static void LogOut()
        {
            Debug.Log("[Facebook] LogOut");
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Debug.Log("[Facebook] API " + method + " " + query);
            var result = new Result();
            if (IsLoggedIn)
            {
                result.ResultDictionary["id"] = AccessToken.CurrentAccessToken.UserId;
            }
            else
            {
                result.Error = "not logged in";
            }
            PluginRunner.Post(() => callback?.Invoke(result));
        }
    }

    public static class Utilities
    {
        public static long TotalSeconds(this DateTime dateTime) => (long)(dateTime - new DateTime(1970, 1, 1)).TotalSeconds;

        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            if (dictionary.TryGetValue(key, out var found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default;
            return false;
        }
    }
}
