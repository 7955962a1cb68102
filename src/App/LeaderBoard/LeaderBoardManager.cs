/*
 * Keeps one persistent leaderboard object that posts scores and opens the platform leaderboard
 * screen through Unity's Social API. Scores are sent only after Initialize has been called.
 * Opening the screen first needs RequestsManager to report an authenticated user.
 */
using Welvalin.App.Server.Managers;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.App.LeaderBoard
{
    public class LeaderBoardManager : MonoSingleton<LeaderBoardManager>
    {
        private const string LeaderBoardLogPrefix = "[LeaderBoard]: ";

        protected override void Awake()
        {
            // The flag is assigned before base.Awake runs, so anything that reads it inside the
            // base Awake already sees true.
            _isDontDestroyOnLoad = true;
            base.Awake();
        }

        private bool _loginSuccessful;

        public void Initialize()
        {
            _loginSuccessful = true;
            Debug.Log($"{LeaderBoardLogPrefix}Initialized");
        }

        public void PostScoreOnLeaderBoard(int score)
        {
            // Before Initialize, scores are dropped without a log entry or a retry.
            if (!_loginSuccessful)
            {
                return;
            }

            // The upload result is only logged. Nothing is returned to the caller.
            Social.ReportScore(score, Config.LeaderBoardId, success =>
            {
                if (success)
                {
                    Debug.Log($"{LeaderBoardLogPrefix}Successfully uploaded");
                }
                else
                {
                    Debug.Log($"{LeaderBoardLogPrefix}Can't upload score");
                }
            });
        }

        public void ShowLeaderBordUi()
        {
            // When not authenticated, this starts authentication and returns without showing the
            // UI, so the caller must ask again once it succeeds.
            if (!RequestsManager.Instance.IsAuthenticated)
            {
                RequestsManager.Instance.TryToAuthenticate();
                return;
            }

            Social.ShowLeaderboardUI();
        }
    }
}
