/*
 * Holds a level's saved content; the default constructor gives Simple decoration and empty arrays,
 * so a new level starts without null collections.
 */
using System;
using Welvalin.Level.Scenes.Scripts.Enums;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Level
{
    [Serializable]
    public class LevelData
    {
        public DecorationType DecorationType;
        public BrickData[] Bricks;
        public LevelObjectData[] LevelObjects;
        public WallData[] Walls;

        public LevelData()
        {
            DecorationType = DecorationType.Simple;
            Bricks = new BrickData[0];
            LevelObjects = new LevelObjectData[0];
            Walls = new WallData[0];
        }
    }
}
