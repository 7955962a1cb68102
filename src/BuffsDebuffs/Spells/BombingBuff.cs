/*
 * Bombing spell that drops up to three bombs on random, distinct bricks. Bricks that an earlier
 * cast of this component targeted are skipped. The spell is used up only when at least one brick
 * was available. It enables and then disables itself within the same call, so OnDeactivate fires
 * right after the bombs spawn.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.Bricks;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Spells
{
    public class BombingBuff : BaseSpell
    {
        [SerializeField] GameObject _bombingPrefab;
        /// <summary>
        /// Instance ids are only added, so each brick is picked at most once over this component's
        /// lifetime.
        /// </summary>
        readonly List<int> _targetBrickIds = new List<int>();
        const int BombsCount = 3;
        
        public override SpellCategory SpellCategory => SpellCategory.Bombing;
        
        public override void Activate()
        {
            bool isActivated = StartBombing(BombsCount);

            if (isActivated)
            {
                // Spends a charge only when bombing actually started.
                Player.DecreaseSpell(SpellCategory);
                
                if (Level.HouseModel.Settings.Id == 2)
                    MonoSingleton<DevToDevController>.Instance.SendNpe_MagicUse();
            }
        }

        public bool StartBombing(int numBricks) 
        {
            List<Brick> allLevelBricks = new List<Brick>();

            Bricks.Brick[] availableBricks = Level.GetBricks();

            for (int i = 0; i < availableBricks.Length; i++)
            {
                if (_targetBrickIds.Contains(availableBricks[i].GetInstanceID()))
                    continue;

                allLevelBricks.Add(availableBricks[i]);
            }

            if (allLevelBricks.Count == 0)
                return false;

            // Enabling happens only after a candidate exists, so a failed cast plays no activation
            // sound.
            base.Activate();

            if (numBricks > allLevelBricks.Count)
                numBricks = allLevelBricks.Count;

            // This samples without replacement: with 5 candidates, picking index 1 copies element
            // 4 into slot 1, and the next range 0–3 excludes the chosen brick.
            for (int i = 0, totalCount = allLevelBricks.Count; i < numBricks; i++)
            {
                int index = Random.Range(0, totalCount);
                Brick brick = allLevelBricks[index];
  
                GameObject bombing = Instantiate(_bombingPrefab);
                bombing.transform.parent = brick.transform;
                bombing.transform.position = brick.Position;
                bombing.GetComponentInChildren<Bomb>().TargetBrick = brick;

                allLevelBricks[index] = allLevelBricks[totalCount - 1];
               _targetBrickIds.Add(brick.GetInstanceID());

                totalCount--;
            }
            // The bombs run on their own, so the spell deactivates immediately.
            Deactivate();
            return true;
        }
    }
}
