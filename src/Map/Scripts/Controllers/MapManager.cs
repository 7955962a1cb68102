/*
 * Builds the map's runtime state on initialization (interaction objects, houses and two chests),
 * each made from settings data paired with the map save data, and then keeps that state in step
 * with gameplay through messaging-system events. Enabling an interactive object marks it damaged
 * and can hand a consumable to houses. Winning or losing a level updates the matching house, save
 * counters and player, and builds can trigger a recalculation of every house status. InitHouses
 * passes the interaction object list into that recalculation, so Initialize fills the objects
 * first. A nested counter tracks ball losses per house to decide when a spell hint is due.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.Houses.Json;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Models;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Save.Controllers;
using Welvalin.Shared.Utils;

namespace Welvalin.Map.Scripts.Controllers
{
    public class MapManager : AbstractGameManager
    {
        #region Models

        /// <summary>
        /// Backing field for SettingsController, created on first access.
        /// </summary>
        private MapSettingsController _settingsController;

        public readonly Dictionary<int, int> PortalStates = new Dictionary<int, int>();

        /// <summary>
        /// Keyed by each house's settings Id; InitHouses uses Add, so duplicate ids in the settings
        /// throw.
        /// </summary>
        private readonly Dictionary<int, HouseModel> _houses = new Dictionary<int, HouseModel>();

        /// <summary>
        /// Filled category by category in InitInteractionObjects; alias lookups return the first
        /// entry that matches.
        /// </summary>
        private readonly List<InteractionBaseObject> _interactionObjects = new List<InteractionBaseObject>();

        public readonly SpellHintCounter SpellHintCounterHelper = new SpellHintCounter();

        #endregion

        #region Properties

        public MapSaveController SaveController
        {
            // Read from SaveManager on every access rather than stored here.
            get { return SaveManager.MapSaveController; }
        }

        public MapSettingsController SettingsController
        {
            get { return _settingsController ?? (_settingsController = new MapSettingsController()); }
        }

        public Dictionary<int, HouseModel> Houses
        {
            get { return _houses; }
        }

        public List<InteractionBaseObject> InteractionObjects
        {
            get { return _interactionObjects; }
        }

        public MarketExchangePositionManager MarketExchangePositionManager { get; private set; }

        public AdvChestObject AdvChest { get; private set; }

        public DailyChestObject DailyChest { get; private set; }

        #endregion

        #region Initialization

        /// <summary>
        /// In the editor scene this is always allowed; otherwise the house with id 4 must exist and
        /// have a level above zero.
        /// </summary>
        public bool CanDropResources()
        {
            if (Shared.Scripts.Game.SceneManager.IsEditorSceneLoaded())
            {
                return true;
            }
            var houseModel = GetHouseById(4);
            return houseModel != null && houseModel.Level > 0;
        }

        /// <summary>
        /// Same rule as CanDropResources, but checked against the house with id 2.
        /// </summary>
        public bool CanShowSpells()
        {
            if (Shared.Scripts.Game.SceneManager.IsEditorSceneLoaded())
            {
                return true;
            }
            var houseModel = GetHouseById(2);
            return houseModel != null && houseModel.Level > 0;
        }

        /// <summary>
        /// Registers all five handlers at middle priority before building the models; every handler
        /// returns false.
        /// </summary>
        protected override void Initialize()
        {
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.InteractiveObjectEnabled, HandleInteractiveObjectEnabledMessage, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.InteractiveObjectEnabledWithConsumable, HandleInteractiveObjectEnabledWithConsumableMessage, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.LevelComplete, HandleLevelCompleteMessage, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.LevelLost, HandleLevelLostMessage, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.InteractiveObjectBuilded, HandleInteractiveObjectBuildedMessage, ListenerPriority.MiddleLevel);

            InitInteractionObjects();
            InitHouses();
            InitChest();
        }

        /// <summary>
        /// The cast assumes the message type matches the registration. If no object has the alias,
        /// the lookup returns null and SetDamaged throws.
        /// </summary>
        private bool HandleInteractiveObjectEnabledMessage(IMessage msg)
        {
            var message = (InteractiveObjectEnabledMessage)msg;
            var interactionObject = GetInteractionObjectByAlias(message.ObjectAlias);
            interactionObject.SetDamaged();
            return false;
        }
        
        /// <summary>
        /// Every listed level id gets the consumable before the object is marked damaged; a level
        /// id with no house makes GetHouseById return null and the call throws.
        /// </summary>
        private bool HandleInteractiveObjectEnabledWithConsumableMessage(IMessage msg)
        {
            var message = (InteractiveObjectEnabledWithConsumableMessage)msg;
            var interactionObject = GetInteractionObjectByAlias(message.ObjectAlias);
            var levelsId = message.LevelIds;
            foreach (var levelId in levelsId)
            {
                var houseModel = GetHouseById(levelId);
                houseModel.SetConsumable(message.InteractionObjectConsumable);
            }
            interactionObject.SetDamaged();
            return false;
        }

        /// <summary>
        /// An unknown LevelId gives a null house and throws here.
        /// </summary>
        private bool HandleLevelLostMessage(IMessage msg)
        {
            var message = (LevelLostMessage)msg;
            var houseModel = GetHouseById(message.LevelId);
            houseModel.OnLevelLost();
            return false;
        }

        /// <summary>
        /// Records the house as last played and counts the finish. A cheat win stores 0 as the
        /// session win id. A held consumable is granted once and then cleared, so a later win does
        /// not grant it again. Statuses are recalculated after CompleteLevel so they see the new
        /// progress, and the score is added last.
        /// </summary>
        private bool HandleLevelCompleteMessage(IMessage msg)
        {
            var message = (LevelCompleteMessage)msg;
            var houseModel = GetHouseById(message.LevelId);
            SaveController.MapData.LastPlayedLevelId = houseModel.Settings.Id;
            SaveController.SessionLastWinHouseId = message.IsCheat ? 0 : houseModel.Settings.Id;
            SaveController.MapData.LevelFinishedCount++;
            if(houseModel.Consumable != InteractionObjectConsumable.None)
            {
                Player.AddRepairConsumable(houseModel.Consumable, 1);
                houseModel.SetConsumable(InteractionObjectConsumable.None);
            }
            houseModel.CompleteLevel(message.Points);
            RecalculateHouseStatuses();
            Player.AddScore(message.Points);
            return false;
        }

        /// <summary>
        /// Recalculation runs only when the built object asks for it; otherwise the build leaves
        /// house statuses untouched.
        /// </summary>
        private bool HandleInteractiveObjectBuildedMessage(IMessage msg)
        {
            var message = (InteractiveObjectBuildedMessage)msg;
            var interactionObject = GetInteractionObjectByAlias(message.ObjectAlias);
            if (interactionObject.ShouldRecalculateLevelStatusesAfterBuilding)
            {
                RecalculateHouseStatuses();
            }
            return false;
        }

        /// <summary>
        /// Creates one object per settings entry in six categories, and every object receives the
        /// same InteractionObjectsSaveData instance. The market exchange manager is built first
        /// from its own save data.
        /// </summary>
        private void InitInteractionObjects()
        {
            var m_SaveController = SaveManager.MapSaveController;
            MarketExchangePositionManager = new MarketExchangePositionManager(m_SaveController.MapData.MarketExchangePositionManagerSaveData);
            foreach (FarmData data in SettingsController.InteractionObjectSettings.Farms)
            {
                _interactionObjects.Add(new FarmObject(data, m_SaveController.MapData.InteractionObjectsSaveData));
            }
            foreach (MarketPlaceData data in SettingsController.InteractionObjectSettings.MarketPlaces)
            {
                _interactionObjects.Add(new MarketPlaceObject(data, m_SaveController.MapData.InteractionObjectsSaveData));
            }
            foreach (EpisodeBlockerData data in SettingsController.InteractionObjectSettings.EpisodeBlockers)
            {
                _interactionObjects.Add(new EpisodeBlockerObject(data, m_SaveController.MapData.InteractionObjectsSaveData));
            }
            foreach (DecorationObjectData data in SettingsController.InteractionObjectSettings.DecorationObjects)
            {
                _interactionObjects.Add(new DecorationObject(data, m_SaveController.MapData.InteractionObjectsSaveData));
            }
            foreach (ObeliskObjectData data in SettingsController.InteractionObjectSettings.ObeliskObjects)
            {
                _interactionObjects.Add(new ObeliskObject(data, m_SaveController.MapData.InteractionObjectsSaveData));
            }
            foreach (LevelBlockerData data in SettingsController.InteractionObjectSettings.LevelBlockerObjects)
            {
                _interactionObjects.Add(new LevelBlockerObject(data, m_SaveController.MapData.InteractionObjectsSaveData));
            }
        }

        /// <summary>
        /// Each house is paired with its save data by id. Statuses are recalculated once, after all
        /// houses exist, because each house's recalculation is given the whole dictionary.
        /// </summary>
        private void InitHouses()
        {
            foreach (HouseData data in SettingsController.HouseSettings)
            {
                var houseSaveData = SaveManager.MapSaveController.GetHouseSaveDataByHouseId(data.Id);
                _houses.Add(data.Id, new HouseModel(data, houseSaveData));
            }
            RecalculateHouseStatuses();
        }

        /// <summary>
        /// Both chests read their save slots from the same InteractionObjectsSaveData;
        /// DailyChestObject also receives this manager.
        /// </summary>
        private void InitChest()
        {
            AdvChest = new AdvChestObject(SaveManager.MapSaveController.MapData.InteractionObjectsSaveData.AdvChest, SettingsController.InteractionObjectSettings.AdvChest);
            DailyChest = new DailyChestObject(this, SaveManager.MapSaveController.MapData.InteractionObjectsSaveData.DailyChest, SettingsController.InteractionObjectSettings.DailyChest);
        }

        #endregion

        /// <summary>
        /// Returns null when no object has the alias, which the message handlers do not check for.
        /// </summary>
        public InteractionBaseObject GetInteractionObjectByAlias(InteractionObjectAlias alias)
        {
            return _interactionObjects.FirstOrDefault(o => o.Settings.Alias == alias);
        }

        /// <summary>
        /// FindAll returns a new list, which is empty when nothing matches.
        /// </summary>
        public List<InteractionBaseObject> GetInteractionObjectsByBuildingType(InteractionObjectType buildingType)
        {
            return _interactionObjects.FindAll(o => o.Settings.BuildingType == buildingType);
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public HouseModel GetHouseById(int id)
        {
            HouseModel houses;
            return _houses.TryGetValue(id, out houses) ? houses : null;
        }

        /// <summary>
        /// Result follows the dictionary's enumeration order; it is empty when no house holds the
        /// consumable.
        /// </summary>
        public HouseModel[] GetHouseModelsWithConsumable(InteractionObjectConsumable consumable)
        {
            return _houses.Values.Where(x => x.Consumable == consumable).ToArray();
        }

        public HouseModel[] GetHouseModelsByEpisode(int episodeId)
        {
            return _houses.Values.Where(x => x.Settings.EpisodeId == episodeId).ToArray();
        }

        /// <summary>
        /// Takes the last opened house in enumeration order and returns every id in its episode up
        /// to its id, whether or not those houses report opened. Example: houses 1 to 5 in episode
        /// 1 with house 3 the last opened gives [1, 2, 3]. Returns an empty list when nothing is
        /// opened.
        /// </summary>
        public List<int> GetOpenedHouseIds()
        {
            var lastOpenedHouse = Houses.Values.LastOrDefault(h => h.IsOpened());
            if (lastOpenedHouse == null)
            {
                return new List<int>();
            }
            return Houses.Values.Where(h => h.Settings.Id <= lastOpenedHouse.Settings.Id && h.Settings.EpisodeId == lastOpenedHouse.Settings.EpisodeId)
                .Select(l => l.Settings.Id).ToList();
        }

        /// <summary>
        /// Returns 0 when no house is opened.
        /// </summary>
        public int GetLastOpenedHouseId()
        {
            var last = Houses.Values.LastOrDefault(h => h.IsOpened());
            return last == null ? 0 : last.Settings.Id;
        }

        /// <summary>
        /// Returns 0 when no house reports current; with several, the last in enumeration order
        /// wins.
        /// </summary>
        public int GetCurrentHouseId()
        {
            var last = Houses.Values.LastOrDefault(h => h.IsCurrent());
            return last == null ? 0 : last.Settings.Id;
        }

        /// <summary>
        /// True when at least one house of the episode is allowed to play; an episode with no
        /// houses is never playable.
        /// </summary>
        public bool IsPlayable(int episodeId)
        {
            return Houses.Values.Any(x => x.IsAllowedToPlay() && x.Settings.EpisodeId == episodeId);
        }

        /// <summary>
        /// True only when every episode blocker is working and no house belongs to the episode;
        /// with no blockers at all, TrueForAll is true and only the house check remains.
        /// </summary>
        public bool IsComingSoon(int episodeId)
        {
            var episodeBlockers = GetInteractionObjectsByBuildingType(InteractionObjectType.EpisodeBlocker);
            return episodeBlockers.TrueForAll(x => x.IsWorking()) && Houses.Values.All(x => x.Settings.EpisodeId != episodeId);
        }

        /// <summary>
        /// Each house recomputes its own status from all houses and interaction objects.
        /// </summary>
        private void RecalculateHouseStatuses()
        {
            foreach (HouseModel model in _houses.Values)
            {
                model.RecalculateStatus(_houses, _interactionObjects);
            }
        }

        /// <summary>
        /// Finds the scene controller for an alias. For episode blockers, market places and
        /// obelisks only one instance is fetched, so null comes back when that instance has another
        /// alias, and a missing instance throws on Alias. Level blockers, farms and decorations
        /// search every instance. Other aliases return null.
        /// </summary>
        public InteractionObjectBaseController FindInteractionObjectBaseControllerByAlias(
            InteractionObjectAlias objectAlias)
        {
            switch (objectAlias)
            {
                case InteractionObjectAlias.EpisodeBlockerEpisode1:
                case InteractionObjectAlias.EpisodeBlockerEpisode2:
                case InteractionObjectAlias.EpisodeBlockerEpisode3:
                {
                    var episodeBlocker = FindObjectOfType<EpisodeBlockerController>();
                    return episodeBlocker.Alias == objectAlias ? episodeBlocker : null;
                }

                case InteractionObjectAlias.LevelBlocker1Episode2:
                case InteractionObjectAlias.LevelBlocker1Episode3:
                case InteractionObjectAlias.LevelBlocker2Episode3:
                case InteractionObjectAlias.LevelBlocker3Episode3:
                {
                    return FindObjectsOfType<LevelBlockerController>()
                        .FirstOrDefault(f => f.Alias == objectAlias);
                }

                case InteractionObjectAlias.MarketPlaceEpisode1:
                case InteractionObjectAlias.MarketPlaceEpisode2:
                case InteractionObjectAlias.MarketPlaceEpisode3:
                {
                    var marketPlace = FindObjectOfType<MarketPlaceController>();
                    return marketPlace.Alias == objectAlias ? marketPlace : null;
                }

                case InteractionObjectAlias.ElixirFarmEpisode1:
                case InteractionObjectAlias.ElixirFarmEpisode2:
                case InteractionObjectAlias.WoodFarmEpisode2:
                case InteractionObjectAlias.ElixirFarmEpisode3:
                case InteractionObjectAlias.WoodFarmEpisode3:
                {
                    return FindObjectsOfType<FarmController>()
                        .FirstOrDefault(f => f.Alias == objectAlias);
                }

                case InteractionObjectAlias.DecorationBuildingEpisode2:
                case InteractionObjectAlias.DecorationBuilding1Episode3:
                case InteractionObjectAlias.DecorationBuilding2Episode3:
                {
                    return FindObjectsOfType<DecorationObjectController>()
                        .FirstOrDefault(f => f.Alias == objectAlias);
                }

                case InteractionObjectAlias.ObeliskEpisode2:
                case InteractionObjectAlias.ObeliskEpisode3:
                {
                    var obelisk = FindObjectOfType<ObeliskController>();
                    return obelisk.Alias == objectAlias ? obelisk : null;
                }

                default:
                    return null;
            }
        }

        /// <summary>
        /// Counts ball losses per house id; a spell use or a level win resets the count to zero.
        /// </summary>
        public class SpellHintCounter
        {
            //show spell hint if player lost ball 4 times on the level
            private const int BallsDiesCountForHint = 4;
            private readonly Dictionary<int, int> _ballLossedInRawByLevel = new Dictionary<int, int>();

            /// <summary>
            /// The first loss for a house starts its count at 1.
            /// </summary>
            public void OnBallDied(int houseId)
            {
                if (_ballLossedInRawByLevel.ContainsKey(houseId))
                {
                    _ballLossedInRawByLevel[houseId]++;
                }
                else
                {
                    _ballLossedInRawByLevel[houseId] = 1;
                }
            }

            /// <summary>
            /// The indexer adds the key when it is missing, so this also works for a house with no
            /// losses yet.
            /// </summary>
            public void OnSpellUsedOnLevel(int houseId)
            {
                _ballLossedInRawByLevel[houseId] = 0;
            }

            public void OnLevelWin(int houseId)
            {
                _ballLossedInRawByLevel[houseId] = 0;
            }

            /// <summary>
            /// Example: four OnBallDied calls for house 7 with no reset give a count of 4, which
            /// meets the threshold of 4, so this returns true. An id that was never seen returns
            /// false.
            /// </summary>
            public bool NeedShowSpellHintForLevel(int houseId)
            {
                if (!_ballLossedInRawByLevel.ContainsKey(houseId))
                {
                    return false;
                }
                return _ballLossedInRawByLevel[houseId] >= BallsDiesCountForHint;
            }
        }
    }
}
