using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Welvalin.Host;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Xunit;
using PanelsManager = Shared.Scripts.Panels.PanelsManager;

namespace Welvalin.Tests
{
    // The start-up jobs of issue 3, each from the host's "Start" scene.
    public class StartUpTests
    {
        [Fact]
        public void NewPlayerSignsUpDownloadsPackagesAndOpensEpisode1()
        {
            using var server = Play.Server();
            server.BuildVersion = "1.0.0";
            server.AddPackage("c_level_data_1", "{\"Bricks\":[]}");
            var save = Play.NewDir();

            Play.Start(server.BaseUrl, save);

            var user = Assert.Single(server.Users);
            var local = Play.Read(save, "LocalData.json");
            Assert.Equal(user.AuthId, local["AuthId"].str);
            Assert.Equal(user.Token, local["Token"].str);
            Assert.Equal("gdevice-1", local["GooglePlayId"].str);
            Assert.True(File.Exists(Path.Combine(save, "Resources/Data/Levels/Level1.json")));
            Assert.True(Play.Read(save, "Revisions.json").HasField("c_level_data_1"));
            Assert.True(Play.OnMap(1));
            Assert.False(SplashScreen.SplashScreen.Instance.IsOpen);
            var levels = Object.FindObjectOfType<EpisodeSceneController>().LevelControllers.Values;
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, levels.Select(l => l.HouseModel.Settings.Id).OrderBy(id => id));
            Assert.Equal(HouseStatus.Current, Game.MapManager.GetHouseById(1).Status);
            Assert.NotNull(PanelsManager.Instance.GetPanel(ModalPanelType.StartLevelModal));
        }

        [Fact]
        public void KnownPlayerAuthenticatesAndKeepsProgress()
        {
            using var server = Play.Server();
            var save = Play.NewDir();
            Play.Start(server.BaseUrl, save);
            Play.WinHouse1AndPause();
            var token = server.Users[0].Token;

            Play.Start(server.BaseUrl, save);

            Assert.Equal(token, Assert.Single(server.Users).Token);
            Assert.Equal(HouseStatus.Opened, Game.MapManager.GetHouseById(1).Status);
            Assert.Equal(HouseStatus.Current, Game.MapManager.GetHouseById(2).Status);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WithoutServerTheMapStillLoads(bool disableServerRequests)
        {
            var save = Play.NewDir();

            Play.Start(Play.NoServer, save, disableServerRequests: disableServerRequests);

            Assert.True(Play.OnMap(1));
            Assert.False(File.Exists(Path.Combine(save, "LocalData.json")));
        }

        [Fact]
        public void NewVersionStopsStartUpAndOffersTheStore()
        {
            using var server = Play.Server();
            server.BuildVersion = "1.0.1";
            server.StoreLink = "https://store.example/welvalin";
            Play.Start(server.BaseUrl, Play.NewDir());

            var log = Play.Log(() => Play.Click("NewVersionModal/panel/button"));

            Assert.Equal("Start", SceneManager.GetActiveScene().name);
            Assert.Null(Game.Player);
            Assert.Empty(server.Users);
            Assert.Contains("Application.OpenURL: https://store.example/welvalin", log);
        }

        [Theory]
        [InlineData("buttonLoad", false, true)]
        [InlineData("buttonCancel", false, false)]
        [InlineData("buttonLoad", true, false)]
        public void AnotherPlayersSaveIsOfferedAndTakenOrRefused(string button, bool serverRefuses, bool takesOtherSave)
        {
            using var server = Play.Server();
            Play.Start(server.BaseUrl, Play.NewDir(), "other-device");
            Play.WinHouse1AndPause();
            var other = server.FindUser("other-device").SupportId;
            var save = Play.NewDir();
            Play.Start(server.BaseUrl, save, "device-2");
            server.BindAccount("gdevice-2", other);

            Play.Start(server.BaseUrl, save, "device-2");
            Assert.Equal("Start", SceneManager.GetActiveScene().name);
            Assert.True(SplashScreen.SplashScreen.Instance.StopLoading);
            if (serverRefuses)
            {
                server.BindAccount("gdevice-2", server.FindUser("device-2").SupportId);
            }
            GameHost.RunCommand("click " + button);
            GameHost.Run(10f);

            Assert.True(Play.OnMap(1));
            Assert.Equal(takesOtherSave, Play.Read(save, "LocalData.json")["SupportId"].str == other);
            Assert.Equal(takesOtherSave ? HouseStatus.Opened : HouseStatus.Current, Game.MapManager.GetHouseById(1).Status);
        }

        [Fact]
        public void AnIndexRowWithoutUpdateTimeIsSkippedAndTheNextPackageDownloads()
        {
            using var endpoint = new Recorder
            {
                Answer = path => path.EndsWith("/index")
                    ? ("{\"code\":200,\"data\":[{\"name_admin\":\"c_level_data_2\",\"drev\":\"1\"},{\"name_admin\":\"c_level_data_1\",\"drev\":\"1\",\"t_upd\":5}]}", null)
                    : path.EndsWith("/download/c_level_data_1")
                        ? ("{\"code\":200,\"pack\":{\"name_admin\":\"c_level_data_1\",\"drev\":\"1\"},\"data\":{\"Bricks\":[]}}", null)
                        : ("{\"code\":200}", null)
            };
            var save = Play.NewDir();

            Play.Start(endpoint.Url, save);

            Assert.True(File.Exists(Path.Combine(save, "Resources/Data/Levels/Level1.json")));
            Assert.True(Play.OnMap(1));
        }

        [Fact]
        public void PauseSendsTheUploadAndTheFramesGoOnUntilItsAnswer()
        {
            var answer = new ManualResetEventSlim();
            using var endpoint = new Recorder
            {
                Answer = path => path.EndsWith("/upload/u_save") && answer.Wait(30000) ? ("{\"code\":200,\"pack\":{\"drev\":\"7\"}}", null) : ("{\"code\":200}", null)
            };
            var save = Play.NewDir();
            Play.Start(endpoint.Url, save);
            LevelPlay.WinHouse1();

            GameHost.RunCommand("pause");
            answer.Set();
            GameHost.Run(1f);

            Assert.Equal("7", Play.Read(save, "Revisions.json")["u_save"].str);
        }

        [Fact]
        public void PauseSavesAndUploadsTheProgress()
        {
            using var server = Play.Server();
            var save = Play.NewDir();
            Play.Start(server.BaseUrl, save);

            Play.WinHouse1AndPause();

            var map = Play.Read(save, "Map.json");
            Assert.Equal(1, map["HousesSaveData"].list.Single(h => h["Id"].i == 1)["TimesCompleted"].i);
            Assert.True(File.Exists(Path.Combine(save, "Player.json")));
            var supportId = server.Users[0].SupportId;
            var uploaded = new JSONObject(server.GetSave(supportId))["save_data"];
            Assert.Equal(map.ToString(), uploaded["map"].ToString());
            Assert.Equal(Play.Read(save, "Player.json").ToString(), uploaded["player"].ToString());
            Assert.Equal(server.GetSaveRevision(supportId), Play.Read(save, "Revisions.json")["u_save"].str);
        }
    }
}
