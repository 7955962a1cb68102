/*
 * Tracks at most one timed resource exchange at a time. The positions on offer come from every
 * Working marketplace, for levels 0 up to its current Level, minus positions already finished.
 * StartExchange takes the From cost and records the start time and the position name.
 * FinishExchange grants To, marks a non-revolving position finished and clears the state. Status
 * is derived from the start time, the position's Time and the current clock, and all fields can be
 * restored from save data.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;

using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class MarketExchangePositionManager
    {
        /// <summary>
        /// An empty string means no exchange is running.
        /// </summary>
        public string CurrentExchangePositionName;
        /// <summary>
        /// Unix seconds when the exchange began; zero means none is running.
        /// </summary>
        public int ExchangeStartedTime;
        /// <summary>
        /// Names of non-revolving positions already completed; these are left out of every position
        /// list.
        /// </summary>
        public List<string> ExchangeFinishedPositions;
        public System.Action OnExchangeStart = () => { };

        public MarketExchangePositionManager()
        {
            ExchangeStartedTime = 0;
            CurrentExchangePositionName = string.Empty;
            ExchangeFinishedPositions = new List<string>();
        }

        public MarketExchangePositionManager(MarketExchangePositionManagerSaveData saveData):this()
        {
            ExchangeStartedTime = saveData.ExchangeStartedTime;
            CurrentExchangePositionName = saveData.CurrentExchangePositionName;
            // The list from the save data replaces the new empty list made by the chained
            // constructor.
            ExchangeFinishedPositions = saveData.ExchangeFinishedPositions;
        }

        /// <summary>
        /// Started at 1000 with Time 300: at 1250 there are 50 seconds left, so Exchanging; at 1300
        /// there are 0 left, so Finished.
        /// </summary>
        public MarketPlaceExchangeStatus GetStatus()
        {
            if (!IsExchanging())
            {
                return MarketPlaceExchangeStatus.None;
            } 
            return GetExchangeTimeLeft() <= 0 ? MarketPlaceExchangeStatus.Finished : MarketPlaceExchangeStatus.Exchanging;
        }
        
        public bool IsExchanging()
        {
            // Both a name and a nonzero start time are needed for an exchange to count as running.
            return CurrentExchangePositionName != string.Empty && ExchangeStartedTime != 0;
        }

        public bool IsExchangingFinished()
        {
            return GetStatus() == MarketPlaceExchangeStatus.Finished;
        }
        
        /// <summary>
        /// The result goes negative once the time is over; GetStatus treats any value of 0 or less
        /// as Finished.
        /// </summary>
        public int GetExchangeTimeLeft()
        {
            return IsExchanging()
                ? ExchangeStartedTime + GetCurrentExchangePositionInfo().Time - Game.CurrentUnixTimestamp()
                : 0;
        }

        public MarketPlaceExchangePosition GetCurrentExchangePositionInfo()
        {
            return IsExchanging() ? GetPositionByName(CurrentExchangePositionName) : null;
        }

        public int GetCurrentExchangePositionResourceCount()
        {
            var marketPlaceExchangePosition = GetCurrentExchangePositionInfo();
            return marketPlaceExchangePosition == null ? 0 : marketPlaceExchangePosition.To.Count;
        }
        
        /// <summary>
        /// For a Working marketplace at Level 1 with 3 levels, the positions of levels 0 and 1 are
        /// gathered; marketplaces that are not Working add nothing. Positions named in
        /// ExchangeFinishedPositions are filtered out. The same position can appear once for each
        /// marketplace that offers it.
        /// </summary>
        public MarketPlaceExchangePosition[] GetAllMarketPlacePositions()
        {
            List<MarketPlaceExchangePosition> marketPlaceExchangePositions =
                new List<MarketPlaceExchangePosition>();
            
            System.Collections.Generic.List<InteractionBaseObject> marketPlaces =
                Game.MapManager.GetInteractionObjectsByBuildingType(InteractionObjectType.MarketPlace);
            
            foreach (InteractionBaseObject marketPlaceObject in marketPlaces)
            {
                MarketPlaceObject marketPlaceBuilding = (MarketPlaceObject) marketPlaceObject;
                
                if (marketPlaceBuilding.Status != InteractionObjectStatus.Working)
                {
                    continue;
                }
                
                for (int i = 0; i < marketPlaceBuilding.GetSettings().Levels.Length; i++)
                {
                    if (i > marketPlaceBuilding.Level)
                    {
                        break;
                    }
                    
                    marketPlaceExchangePositions.AddRange(marketPlaceBuilding.GetSettings().Levels[i].Positions.Where(
                        position => 
                            !ExchangeFinishedPositions.Contains(position.Name)));
                }
            }

            return marketPlaceExchangePositions.ToArray();
        }

        /// <summary>
        /// Returns the first available position with that name, or null if none matches.
        /// </summary>
        public MarketPlaceExchangePosition GetPositionByName(string name)
        {
            MarketPlaceExchangePosition[] allMarketPlacePositions = GetAllMarketPlacePositions();
            return allMarketPlacePositions == null
                ? null
                : GetAllMarketPlacePositions().FirstOrDefault(p => p.Name == name);
        }
        
        /// <summary>
        /// Ignored while an exchange is running, when the name is not found, or when TakeResources
        /// fails. Otherwise the cost is paid before the timer starts.
        /// </summary>
        public void StartExchange(string name)
        {
            if (IsExchanging())
            {
                return;
            }

            MarketPlaceExchangePosition position = Game.MapManager.MarketExchangePositionManager.GetPositionByName(name);
            if (position == null || !Game.Player.TakeResources(position.From))
            {
                return;
            }
            
            ExchangeStartedTime = Game.CurrentUnixTimestamp();
            CurrentExchangePositionName = name;
            OnExchangeStart();
        }
        
        /// <summary>
        /// Does not check the timer itself: while an exchange is set, it grants the To resource
        /// whenever it is called. The MarketplaceExchangeFinished message is queued with zero
        /// delay.
        /// </summary>
        public void FinishExchange()
        {
            MarketPlaceExchangePosition position = GetCurrentExchangePositionInfo();
            Game.Player.AddResources(position.To.Resource, position.To.Count, true);
            if (!position.Revolving)
            {
                // Marked as finished so it drops out of future lists; revolving positions stay
                // available to start again.
                ExchangeFinishedPositions.Add(CurrentExchangePositionName);
            }

            CurrentExchangePositionName = string.Empty;
            ExchangeStartedTime = 0;
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new MarketplaceExchangeFinished(), 0f);
        }
    }
}
