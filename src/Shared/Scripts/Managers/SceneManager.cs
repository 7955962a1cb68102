/*
 * Tracks which episode or level the player is in and sends scene loads through the splash screen
 * singleton. LoadEpisode saves the chosen episode in PlayerPrefs and maps its 1-based id to a
 * scene name. LoadLevel switches to arcanoid mode and loads the empty scene, leaving the level id
 * in CurrentLevelId for code running there. The Is...SceneLoaded checks read the active scene's
 * name. Initialize subscribes to SceneLoaded messages, which set IsGameStarted.
 */
namespace Welvalin.Shared.Scripts.Managers
{
    using UnityEngine;
    using Welvalin.EventSystem;
    using Welvalin.EventSystem.Messages;
    using Welvalin.Shared.Scripts.Enums;
    using Welvalin.Shared.Scripts.Managers;
    using Welvalin.Shared.Utils;
    using SplashScreen;
    using Welvalin.SplashScreen;

    public class SceneManager : AbstractGameManager
    {
        public const string StartSceneName = "Start";
        private const string LastEpisodeKey = "LastEpisode";
        private const string EmptySceneName = "Empty";
        /// <summary>
        /// Order matters: index i holds the scene for episode id i + 1, and both LoadEpisode and
        /// GetEpisodeIdByCurrentSceneName rely on that mapping.
        /// </summary>
        private readonly string[] _episodesSceneNames = { "Episode1", "Episode2", "Episode3" };

        /// <summary>
        /// -1 means no episode has been chosen yet; outside the Editor scene the getter returns
        /// this value unchanged.
        /// </summary>
        private int _episodeCurrentId = -1;

        public bool IsInArcanoid { get; private set; }

        public bool IsGameStarted { get; private set; }

        public int CurrentEpisodeId
        {
            // While the scene named "Editor" is active, the getter reports 1 whatever was set.
            get { return (!IsEditorSceneLoaded()) ? _episodeCurrentId : 1; }

            set { _episodeCurrentId = value; }
        }

        private int _levelCurrentId = 1;

        public void LoadEpisode(int episodeId)
        {
            IsInArcanoid = false;
            CurrentEpisodeId = episodeId;

            // The id is saved before the range check, so LoadEpisode(5) stores 5 while the
            // fallback below loads "Episode1"; LoadLastEpisode would later pass 5 again.
            PlayerPrefs.SetInt(LastEpisodeKey, CurrentEpisodeId);
            PlayerPrefs.Save();

            // Converts the 1-based id to an array index, e.g. episode 2 -> index 1 -> "Episode2".
            int index = episodeId - 1;
            if (index < 0 || index >= _episodesSceneNames.Length)
            {
                Debug.LogError("Wring episode id: " + episodeId);
                index = 0;
            }

            LoadScene(_episodesSceneNames[index], "EpisodeGui");
        }

        public void LoadLastEpisode()
        {
            // A stored 0 is treated like a missing key, and both cases start episode 1.
            if (PlayerPrefs.HasKey(LastEpisodeKey) && PlayerPrefs.GetInt(LastEpisodeKey) != 0)
            {
                LoadEpisode(PlayerPrefs.GetInt(LastEpisodeKey));
            }
            else
            {
                LoadEpisode(1);
            }
        }

        public int CurrentLevelId
        {
            // Same Editor-scene override as CurrentEpisodeId: the getter returns 1 there.
            get { return (!IsEditorSceneLoaded()) ? _levelCurrentId : 1; }

            private set { _levelCurrentId = value; }
        }

        public void LoadLevel(int levelId)
        {
            IsInArcanoid = true;

            CurrentLevelId = levelId;
            // Passes an empty GUI scene name, so no companion GUI scene is requested, unlike
            // episodes which pass "EpisodeGui".
            LoadScene(EmptySceneName, string.Empty);
        }

        public bool IsEditorSceneLoaded()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("Editor");
        }

        public bool IsEmptySceneLoaded()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals(EmptySceneName);
        }

        public bool IsEpisodeSceneLoaded()
        {
            // Prefix match: any scene whose name starts with "Episode" counts, including names not
            // in _episodesSceneNames.
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.StartsWith("Episode");
        }

        public bool IsStartSceneLoaded()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals(StartSceneName);
        }

        public void ReloadCurrentScene()
        {
            // Reloads directly through Unity by name, bypassing the splash screen path used by
            // LoadScene.
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        public int GetEpisodeIdByCurrentSceneName()
        {
            var sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            for (int i = 0; i < _episodesSceneNames.Length; i++)
            {
                if (_episodesSceneNames[i] == sceneName)
                {
                    // Inverse of the mapping in LoadEpisode: "Episode3" gives 3; a scene not in
                    // the list gives -1.
                    return i + 1;
                }
            }

            return -1;
        }

        public int GetEpisodesCount()
        {
            return _episodesSceneNames.Length;
        }

        protected override void Initialize()
        {
            MonoSingleton<MessagingSystem>.Instance.AddListener(Welvalin.EventSystem.Messages.MessageType.SceneLoaded, message =>
            {
                // Any SceneLoaded message sets the flag, and nothing in this class clears it
                // again.
                IsGameStarted = true;
                return false;
            }, ListenerPriority.MiddleLevel);
        }

        /// <summary>
        /// force defaults to false, and every caller in this class leaves it at that.
        /// </summary>
        private static void LoadScene(string sceneName, string guiSceneName = "", bool force = false)
        {
            MonoSingleton<Welvalin.SplashScreen.SplashScreen>.Instance.LoadScene(sceneName, guiSceneName, force);
        }
    }
}
