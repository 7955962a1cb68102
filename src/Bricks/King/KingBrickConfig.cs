/*
 * Chooses which KingState tunes the king and exposes that state's settings to KingBrick. States
 * are accepted by a Default trigger at Start, by health percentage on damage, by the percentage of
 * bricks destroyed, and by elapsed game time in Update. Accepting a state also accepts every state
 * listed before it in the array, runs its action (laugh or anger), resets the skill weight ranges,
 * and pushes the move speeds to the brick. The random idle and refresh delays and the weight
 * ranges narrowed by KingBrick are read and changed here.
 */
using System;
using System.Linq;
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Bricks.King
{
    [RequireComponent(typeof(KingBrick))]
    public class KingBrickConfig : MonoBehaviour
    {
        /// <summary>
        /// The array order is the progression order. AcceptState marks every earlier entry as
        /// accepted.
        /// </summary>
        [SerializeField] private KingState[] _kingStates;

        /// <summary>
        /// Game time, in seconds, of the next time-triggered state. float.MaxValue means none is
        /// pending.
        /// </summary>
        private float _targetTime = float.MaxValue;

        [SerializeField] private KingState _currentState;
        private float _maxBricksCount;
        private float _maxHealth;

        /// <summary>
        /// Seconds spent in the Game phase since Start.
        /// </summary>
        private float _time;
        /// <summary>
        /// Seconds in the Game phase since the current state was accepted. The fog and brick
        /// recovery gates use this value.
        /// </summary>
        private float _timeFromStateAaccept;
        private KingState _targetTimeState;

        /// <summary>
        /// Working copies of the current state's weight ranges. KingBrick narrows them, and
        /// AcceptState resets them.
        /// </summary>
        private Vector2 _currentJumpWeight;
        private Vector2 _currentAntibonusSkillWeight;
        private Vector2 _currentSuperHitSkillWeight;
        private KingBrick _kingBrick;
        
        private KingBrick KingBrick => _kingBrick ?? (_kingBrick = GetComponent<KingBrick>());

        public KingState[] KingStates
        {
            get => _kingStates;
            set => _kingStates = value;
        }

        public KingBrickConfigData CurrentState => _currentState.KingBrickConfigData;

        public float IdleMinDelay => _currentState.KingBrickConfigData.IdleMinDelay;
        public float IdleMaxDelay => _currentState.KingBrickConfigData.IdleMaxDelay;
        public float MinRefreshTime => _currentState.KingBrickConfigData.MinRefreshTime;
        public float MaxRefreshTime => _currentState.KingBrickConfigData.MaxRefreshTime;
        public float IdleDelay => UnityEngine.Random.Range(IdleMinDelay, IdleMaxDelay);
        public float RefreshTimeDelay => UnityEngine.Random.Range(MinRefreshTime, MaxRefreshTime);
        public int[] FogAreaIds => _currentState.KingBrickConfigData.FogAreaIds;
        public int[] BrickRecoveryAreaIds => _currentState.KingBrickConfigData.BrickRecoveryAreaIds;
        
        public Vector2 JumpWeight => _currentJumpWeight;
        public Vector2 AntibonusSkillWeight => _currentAntibonusSkillWeight;
        public Vector2 SuperHitSkillWeight => _currentSuperHitSkillWeight;

        /// <summary>
        /// A FogFirstTime of 0 turns fog off for the state. Otherwise fog is allowed once that many
        /// seconds have passed since the state was accepted.
        /// </summary>
        public bool IsCanUseFog => FogFirstTime != 0 && _timeFromStateAaccept >= FogFirstTime ;
        public int FogFirstTime => _currentState.KingBrickConfigData.FogFirstTime; 
        public float FogDelay => _currentState.KingBrickConfigData.FogDelay;
        
        public bool IsCanUseBricksRecovery => BricksRecoveryFirstTime != 0 && _timeFromStateAaccept >= BricksRecoveryFirstTime ;
        public int BricksRecoveryFirstTime => _currentState.KingBrickConfigData.BricksRecoveryFirstTime;
        public float BricksRecoveryDelay => _currentState.KingBrickConfigData.BricksRecoveryDelay;
        
        
        private void Start()
        {
            foreach (var state in _kingStates)
            {
                state.IsAccepted = false;
            }

            // First throws if the array has no Default state.
            AcceptState(_kingStates.First(s => s.KingTriggerType == KingTriggerType.Default));

            _maxHealth = KingBrick.Health;
            KingBrick.OnDamaged += brick =>
            {
                // Only the first unaccepted HealthValue state is checked. Example: max health 200
                // and health 90 give 45%, so a ConditionValue of 50 accepts the state.
                var state = _kingStates.FirstOrDefault(s =>
                    s.KingTriggerType == KingTriggerType.HealthValue && s.IsAccepted == false);
                if (state != null && state.ConditionValue >= KingBrick.Health / _maxHealth * 100f)
                {
                    state.IsAccepted = true;
                    AcceptState(state);
                }
            };

            // Brick count from the level config, minus one.
            _maxBricksCount = KingBrick.Level.LevelConfig.Bricks.Length - 1;
            KingBrick.Level.OnBrickDestroyed += brick =>
            {
                var state = _kingStates.FirstOrDefault(s =>
                    s.KingTriggerType == KingTriggerType.BricksDestroyedCount && s.IsAccepted == false);
                // Example: 21 configured bricks give 20, and 11 remaining bricks give (1 - 10/20)
                // * 100 = 50 percent killed.
                var percentKilled = (1f - ((KingBrick.Level.GetBricks().Length - 1) / _maxBricksCount)) * 100;
                if (state != null && percentKilled >= state.ConditionValue)
                {
                    state.IsAccepted = true;
                    AcceptState(state);
                }
            };

            UpdateTargetTime();
        }

        private void Update()
        {
            // Both clocks stop outside the Game phase.
            if (KingBrick.Level.LevelPhase != LevelPhase.Game) return;
            
            _time += Time.deltaTime;
            _timeFromStateAaccept += Time.deltaTime;
            if (_time >= _targetTime && _targetTimeState != null)
            {
                // AcceptState may already have marked the target state through an earlier trigger.
                // In that case the next target is picked instead.
                if (_targetTimeState.IsAccepted)
                {
                    UpdateTargetTime();
                    return;
                }

                _targetTimeState.IsAccepted = true;
                AcceptState(_targetTimeState);
                UpdateTargetTime();
            }
        }

        /// <summary>
        /// Picks the unaccepted time-triggered state with the smallest ConditionValue. Ties go to
        /// the lowest Id, because the list is sorted by Id and the comparison is strict.
        /// </summary>
        private void UpdateTargetTime()
        {
            _targetTime = float.MaxValue;
            var ordered = _kingStates.Where(s =>
                s.KingTriggerType == KingTriggerType.TimeFromStartInSeconds && s.IsAccepted == false).OrderBy(state => state.Id);
            foreach (var state in ordered)
            {
                if (_targetTime > state.ConditionValue)
                {
                    _targetTime = state.ConditionValue;
                    _targetTimeState = state;
                }
            }
        }

        private void AcceptState(KingState kingState)
        {
            // Marks all states before this one in the array as accepted, so an earlier step can
            // never fire after a later one.
            for (var i = 0; _kingStates[i] != kingState; i++)
            {
                if (_kingStates[i].IsAccepted == false)
                {
                    _kingStates[i].IsAccepted = true;
                }
            }

            switch (kingState.Action)
            {
                case ActionType.None:
                    break;
                case ActionType.Laught:
                    KingBrick.Laught();
                    break;
                case ActionType.Anger:
                    KingBrick.Anger();
                    break;
            }

            _currentState = kingState;
            // Each new state starts from its own full weight ranges and speeds.
            ResetJumpWeight();
            ResetAntibonusSkillWeight();
            ResetSuperHitWeight();
            KingBrick.SpeedMin = _currentState.KingBrickConfigData.MoveMinSpeed;
            KingBrick.SpeedMax = _currentState.KingBrickConfigData.MoveMaxSpeed;
            _currentState.IsAccepted = true;

            // Restarts the fog and brick recovery gates for the new state.
            _timeFromStateAaccept = 0f;
        }

        public void UpdateJumpWeight()
        {
            // Lowers the top of the jump range by the offset, and restores the full range when it
            // falls below the bottom. Example: (0.2, 0.5) with offset 0.2 becomes (0.2, 0.3), then
            // y=0.1 < 0.2 resets it to (0.2, 0.5).
            _currentJumpWeight.y -= _currentState.KingBrickConfigData.JumpWeightOffset;
            if (_currentJumpWeight.y < _currentJumpWeight.x)
            {
                ResetJumpWeight();
            }
        }
        public void ResetJumpWeight()
        {
            _currentJumpWeight = _currentState.KingBrickConfigData.Jump;
        }

        public void UpdateSuperHitWeight()
        {
            // Same narrowing and reset as UpdateJumpWeight, for the super hit range.
            _currentSuperHitSkillWeight.y -= _currentState.KingBrickConfigData.SuperHitOffset;
            if (_currentSuperHitSkillWeight.y < _currentSuperHitSkillWeight.x)
            {
                ResetSuperHitWeight();
            }
        }
        
        public void ResetSuperHitWeight()
        {
            _currentSuperHitSkillWeight = _currentState.KingBrickConfigData.SuperHitSkill;
        }

        public void UpdateAntibonusSkillWeight()
        {
            // Same narrowing and reset as UpdateJumpWeight, for the antibonus range.
            _currentAntibonusSkillWeight.y -= _currentState.KingBrickConfigData.AntibonusOffset;
            if (_currentAntibonusSkillWeight.y < _currentAntibonusSkillWeight.x)
            {
                ResetAntibonusSkillWeight();
            }
        }
        
        public void ResetAntibonusSkillWeight()
        {
            _currentAntibonusSkillWeight = _currentState.KingBrickConfigData.AntibonusSkill;
        }
    }
}
