/*
 * Collects per-level gameplay counts, each raised by one through the matching On* call, plus
 * end-of-level values set once by OnLevelEnd. GetStatistic turns everything into a string
 * dictionary, and ToString flattens that dictionary into text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Welvalin.Arkanoid
{
    public class LevelStatistic
    {
        int _paddleCompletedCount;
        int _ballHitsPaddleCount;
        int _ballLaunchesCount;
        int _brickDestroyedCount;
        int _bonusesCaughtCount;
        int _resourcesCaughtCount;
        bool _isWin;
        float _playTime;
        int _houseId;
        int _timesCompleted;
        int _houseLevel;

        /// <summary>
        /// _isWin and _playTime are not set here and keep their defaults, false and 0, until
        /// OnLevelEnd.
        /// </summary>
        public LevelStatistic()
        {
            _paddleCompletedCount = 0;
            _ballHitsPaddleCount = 0;
            _ballLaunchesCount = 0;
            _brickDestroyedCount = 0;
            _bonusesCaughtCount = 0;
            _resourcesCaughtCount = 0;
            _houseId = 0;
            _timesCompleted = 0;
            _houseLevel = 0;
        }

        public void OnPaddleCompleted() => _paddleCompletedCount++;
        public void OnBallHitsPaddle() => _ballHitsPaddleCount++;
        public void OnBallLaunches() => _ballLaunchesCount++;
        public void OnBrickDestroyed() => _brickDestroyedCount++;
        public void OnBonusCaught() => _bonusesCaughtCount++;
        public void OnResourceCaught() => _resourcesCaughtCount++;

        /// <summary>
        /// Overwrites instead of accumulating, so a second call replaces the earlier values.
        /// </summary>
        public void OnLevelEnd(bool isWin, float playTime,
            int houseId, int timesCompleted,int houseLevel)
        {
            _isWin = isWin;
            _playTime = playTime;
            _houseId = houseId;
            _timesCompleted = timesCompleted;
            _houseLevel = houseLevel;
        }

        /// <summary>
        /// Builds a new dictionary on every call with eleven fixed keys; Add throws on a repeated
        /// key, so each key must stay distinct. Keys are emitted exactly as written, mixing
        /// snake_case and camelCase.
        /// </summary>
        public Dictionary<string, string> GetStatistic()
        {
            var statistic = new Dictionary<string, string>();
            statistic.Add(key: "paddle_completed",                          value: _paddleCompletedCount.ToString());
            statistic.Add(key: "ball_hits_paddle",                          value: _ballHitsPaddleCount.ToString());
            statistic.Add(key: "ball_launches",                             value: _ballLaunchesCount.ToString());
            statistic.Add(key: "brick_destroyed",                           value: _brickDestroyedCount.ToString());
            statistic.Add(key: "bonuses_caught",                            value: _bonusesCaughtCount.ToString());
            statistic.Add(key: "resources_caught",                          value: _resourcesCaughtCount.ToString());
            // bool.ToString yields "True" or "False".
            statistic.Add(key: "is_win",                                    value: _isWin.ToString());
            // Formatted with the current culture, so 12.5 seconds may come out as "12,5" on some
            // devices.
            statistic.Add(key: "play_time",                                 value: _playTime.ToString(System.Globalization.NumberFormatInfo.CurrentInfo));
            statistic.Add(key: "houseId",                                   value: _houseId.ToString());
            statistic.Add(key: "timesCompleted",                            value: _timesCompleted.ToString());
            statistic.Add(key: "houseLevel",                                value: _houseLevel.ToString());

            return statistic;
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();

            // Each pair becomes key=value followed by "; ", e.g. "is_win=True; play_time=12.5; ",
            // with the separator kept after the last pair too.
            foreach (var s in GetStatistic())
            {
                stringBuilder.Append(s.Key);
                stringBuilder.Append("=");
                stringBuilder.Append(s.Value);
                stringBuilder.Append("; ");

            }

            return stringBuilder.ToString();
        }
    }
}
