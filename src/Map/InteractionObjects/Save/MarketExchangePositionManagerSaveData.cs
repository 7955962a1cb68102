/*
 * Persists a market's exchange progress: the position currently being exchanged, when that
 * exchange started, and the names of positions already finished. The record is filled from the
 * live manager and written to JSON, with the finished names as a string array.
 */
using System.Collections.Generic;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class MarketExchangePositionManagerSaveData
    {
        public string CurrentExchangePositionName;
        public int ExchangeStartedTime;
        public List<string> ExchangeFinishedPositions;

        public MarketExchangePositionManagerSaveData()
        {
            // The defaults stand for no exchange underway: an empty name, start time 0 and an
            // empty list.
            CurrentExchangePositionName = string.Empty;
            ExchangeStartedTime = 0;
            ExchangeFinishedPositions = new List<string>();
        }
        
        public MarketExchangePositionManagerSaveData(MarketExchangePositionManager manager)
            : this()
        {
            CurrentExchangePositionName = manager.CurrentExchangePositionName;
            ExchangeStartedTime = manager.ExchangeStartedTime;
            // The list reference is taken as the manager returns it; this constructor makes no
            // copy of its own.
            ExchangeFinishedPositions = manager.ExchangeFinishedPositions;
        }
        
        public JSONObject ToJson()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("CurrentExchangePositionName", CurrentExchangePositionName);
            json.AddField("ExchangeStartedTime", ExchangeStartedTime);
            var exchangeFinishedPositions = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var farFinishExchangePosition in ExchangeFinishedPositions) exchangeFinishedPositions.Add(farFinishExchangePosition);
            json.AddField("ExchangeFinishedPositions", exchangeFinishedPositions);
                
            return json;
        }
    }
}
