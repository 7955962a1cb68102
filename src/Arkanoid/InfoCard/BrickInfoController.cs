/*
 * Turns the level's bricks into info-card requests. After Init passes in the bricks, Show
 * registers one card with the level message manager for each brick type that has a configured
 * BrickInfo the player has not yet seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.ArkanoidLevel.InfoCard;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.Bricks;
using Welvalin.Bricks.Enums;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    public class BrickInfoController : BaseInfoController
    {
        [SerializeField] private BrickInfo[] _bricksInfo;
        private Brick[] _bricks;
        
        public void Init(Brick[] bricks)
        {
            _bricks = bricks;
        }
        
        public override void Show()
        {
            List<BrickName> alreadyBrickNames = new List<BrickName>();
            foreach (Brick brick in _bricks)
            {
                BrickInfo info = _bricksInfo.FirstOrDefault(x => x.BrickName == brick.BrickName && !Player.IsShowedInfoCards(x));
                if (info == null)
                    continue;
                // This check stops duplicates. With bricks [A, A, B] and both types unseen, A is
                // registered once and B once, and the second A is skipped here.
                if(alreadyBrickNames.Contains(info.BrickName))
                    continue;
                alreadyBrickNames.Add(brick.BrickName);
                Level.LevelMessagesManager.Register(LevelMessageType.InfoCard, (onComplete) => { Open(info, onComplete); });
            }
        }
    }
}
