// Stands in for the Facebook SDK (Facebook.Unity): a local sign-in that initializes at once and logs in with a locally generated user id and token; every call is logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using StandIns;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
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
        internal AccessToken(string userId, string tokenString)
        {
            UserId = userId;
            TokenString = tokenString;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; }
        public string TokenString { get; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete)
        {
            Debug.Log("[Facebook] Init");
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp() => Debug.Log("[Facebook] ActivateApp");

        // A new start of the game: not initialized, nobody logged in.
        internal static void Reset()
        {
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var random = new System.Random();
            var userId = string.Concat(random.Next(100000, 999999).ToString(CultureInfo.InvariantCulture), random.Next(100000000, 999999999).ToString(CultureInfo.InvariantCulture));
            var token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            AccessToken.CurrentAccessToken = new AccessToken(userId, token);
            Debug.Log("[Facebook] LogInWithReadPermissions(" + string.Join(",", permissions) + "): logged in as " + userId);
            var result = new Result { AccessToken = AccessToken.CurrentAccessToken };
            PluginRunner.Post(() => callback(result));
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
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
            PluginRunner.Post(() => callback(result));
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
