// Stands in for UnityEngine.SocialPlatforms: the platform interfaces and Local, a local game service: sign-in succeeds, score and achievement reports are logged; scores are kept in memory, each account's achievements in a file beside the save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using StandIns;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        void Authenticate(Action<bool, string> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
    }

    public interface IAchievementDescription
    {
        string id { get; }
        string title { get; }
        string achievedDescription { get; }
        string unachievedDescription { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
    }

    public class Local : ISocialPlatform
    {
        public sealed class User : ILocalUser
        {
            private readonly Local _platform;

            internal User(Local platform)
            {
                _platform = platform;
            }

            public bool authenticated { get; private set; }
            public string id => authenticated ? "g" + SystemInfo.deviceUniqueIdentifier : string.Empty;

            public void Authenticate(Action<bool, string> callback)
            {
                authenticated = true;
                _platform.Log("signed in as " + id);
                _platform.Load();
                PluginRunner.Post(() => callback?.Invoke(true, null));
            }
        }

        public sealed class Achievement : IAchievement
        {
            public string id { get; internal set; }
            public double percentCompleted { get; internal set; }
            public bool completed => percentCompleted >= 100.0;
        }

        private readonly User _user;

        public Local()
        {
            _user = new User(this);
        }

        public readonly List<KeyValuePair<string, long>> Scores = new List<KeyValuePair<string, long>>();
        public readonly Dictionary<string, Achievement> Achievements = new Dictionary<string, Achievement>();

        public ILocalUser localUser => _user;

        protected virtual string Name => "Social";

        internal void Log(string text) => Debug.Log("[" + Name + "] " + text);

        private string AchievementsFile => Path.Combine(Application.persistentDataPath, Name + "Achievements.json");

        private Dictionary<string, Dictionary<string, double>> Accounts() => File.Exists(AchievementsFile)
            ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, double>>>(File.ReadAllText(AchievementsFile))
            : new Dictionary<string, Dictionary<string, double>>();

        // The signed-in account's achievements as the service holds them.
        internal void Load()
        {
            Achievements.Clear();
            if (Accounts().TryGetValue(_user.id, out var held))
            {
                foreach (var pair in held)
                {
                    Achievements[pair.Key] = new Achievement { id = pair.Key, percentCompleted = pair.Value };
                }
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Log("score " + score + " to leaderboard " + board + (_user.authenticated ? string.Empty : " refused: not signed in"));
            if (_user.authenticated)
            {
                Scores.Add(new KeyValuePair<string, long>(board, score));
            }
            PluginRunner.Post(() => callback?.Invoke(_user.authenticated));
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Log("achievement " + achievementID + " at " + progress + "%" + (_user.authenticated ? string.Empty : " refused: not signed in"));
            if (_user.authenticated)
            {
                if (!Achievements.TryGetValue(achievementID, out var achievement))
                {
                    Achievements[achievementID] = achievement = new Achievement { id = achievementID };
                }
                achievement.percentCompleted = Math.Max(achievement.percentCompleted, progress);
                var accounts = Accounts();
                accounts[_user.id] = Achievements.Values.ToDictionary(a => a.id, a => a.percentCompleted);
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(AchievementsFile, JsonConvert.SerializeObject(accounts, Formatting.Indented));
            }
            PluginRunner.Post(() => callback?.Invoke(_user.authenticated));
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            var achievements = Achievements.Values.ToArray<IAchievement>();
            PluginRunner.Post(() => callback?.Invoke(achievements));
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) =>
            PluginRunner.Post(() => callback?.Invoke(new IAchievementDescription[0]));

        public void ShowLeaderboardUI() => Log("leaderboard shown");

        public void ShowAchievementsUI() => Log("achievements shown");
    }
}
