/*
 * Owns the map and player save controllers, which Initialize creates, and offers two whole-save
 * operations. SaveAll persists both. PrepareDataForUpload assembles an upload payload from both
 * stored saves plus the live player's resource totals.
 */
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Save.Controllers;

namespace Welvalin.Shared.Scripts.Save
{
    public class SaveManager : AbstractGameManager
    {
        #region Properties

        /// <summary>
        /// Both controllers are assigned only in Initialize, so they are null before it runs.
        /// </summary>
        public PlayerSaveController PlayerSaveController { get; private set; }
        public MapSaveController MapSaveController { get; private set; }
        #endregion

        /// <summary>
        /// The map is saved before the player.
        /// </summary>
        public void SaveAll()
        {
            MapSaveController.Save();
            PlayerSaveController.Save();
        }

        /// <summary>
        /// Builds data, holding save_data with player and map, save_ver with the bundle version,
        /// and stat_metrics copying the four resource totals from the live player.
        /// </summary>
        public JSONObject PrepareDataForUpload()
        {
            JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
            data.AddField("player", Game.SaveManager.PlayerSaveController.LoadAsJsonObject());
            data.AddField("map", Game.SaveManager.MapSaveController.LoadAsJsonObject()); //should be done after player save!!! because of energy timestamps

            JSONObject metrics = new JSONObject(JSONObject.Type.OBJECT);
            metrics.AddField("Coin", Game.Player.Coin);
            metrics.AddField("Crystal", Game.Player.Crystal);
            metrics.AddField("Elixir", Game.Player.Elixir);
            metrics.AddField("Wood", Game.Player.Wood);

            JSONObject builder = new JSONObject(JSONObject.Type.OBJECT);
            builder.AddField("save_data", data);
            builder.AddField("save_ver", Game.GameVersion.BundleVersion);
            builder.AddField("stat_metrics", metrics);

            JSONObject parent = new JSONObject(JSONObject.Type.OBJECT);
            parent.AddField("data", builder);
            return parent;
        }

        protected override void Initialize()
        {
            MapSaveController = new MapSaveController();
            PlayerSaveController = new PlayerSaveController();
        }
    }
}
