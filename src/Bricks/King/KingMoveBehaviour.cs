/*
 * Drives the king brick's walking: callers queue target points, and Update walks the brick through
 * them in order while the animator plays its move clip, then calls Stop, which resets the animator
 * and raises OnEnd. Init must supply the KingBrickAnimator before the first Update, because every
 * frame reads its Animator. Speed is rolled between SpeedMin and SpeedMax for each move, and the
 * animator plays faster by the ratio of that speed to _minDefaultSpeed. KingState is a separate
 * serializable record of one king trigger rule with its own JSON form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welvalin.Shared.Library;
using UnityEngine;
using Welvalin.Shared.Scripts.Helpers;

namespace Welvalin.Bricks.King
{
    /// <summary>
    /// One king rule record. ToJson writes the enums as their integer values and nests the config
    /// data's own JSON, so KingBrickConfigData must be set before serializing.
    /// </summary>
    [Serializable]
    public class KingState
    {
        public int Id;
        
        public KingTriggerType KingTriggerType;
        
        public int ConditionValue;
        
        public KingBrickConfigData KingBrickConfigData;
        
        public ActionType Action;
        
        public bool IsAccepted;
        
        public JSONObject ToJson()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            
            json.AddField("Id", Id);
            json.AddField("KingTriggerType", (int)KingTriggerType);
            json.AddField("ConditionValue", ConditionValue);
            
            json.AddField("KingBrickConfigData", KingBrickConfigData.ToJson());
            
            json.AddField("Action", (int)Action);
            json.AddField("IsAccepted", IsAccepted);
            return json;
        }
    }
    
    public class KingMoveBehaviour : MonoBehaviour
    {
        private const string MoveClipName = "move";
        private Animations.KingBrickAnimator _animator;
        
        private Animations.KingBrickAnimator KingBrickAnimator
        {
            get { return _animator;}
        }
        
        [Header("Positions")] 
        [SerializeField] private Vector3 _leftPosition;
        [SerializeField] private Vector3 _rightPosition;
        
        [SerializeField] private bool _isMove;
        [SerializeField] private bool _isPause;
        /// <summary>
        /// The direction flags are cached here and pushed to the animator only when _isChanged is
        /// set, so the animator parameters are not rewritten every frame.
        /// </summary>
        private bool _isMoveLeft;
        private bool _isMoveRight;
        private bool _isChanged;
        
        private Vector3 _targetToMove;
        
        private Transform _transform;
        public QAction OnEnd = new QAction();
        
        private readonly Queue<Vector3> _targetPositions = new Queue<Vector3>();

        public Vector3 LeftPosition { get { return _leftPosition; } set { _leftPosition = value; } }

        public Vector3 RightPosition { get { return _rightPosition; } set { _rightPosition = value; } }

        public bool IsMove { get { return _isMove; } set { _isMove = value; } }

        /// <summary>
        /// Setting pause marks _isChanged, so once unpaused, Update re-applies the direction flags
        /// that the paused branch cleared on the animator.
        /// </summary>
        public bool IsPause { private get { return _isPause; } set { _isPause = value; _isChanged = true; } }

        private Transform Transform {  get { return _transform ?? (_transform = transform); } }

        private Vector3 Position { get { return Transform.position; } set { Transform.position = value; } }

        #region Speed Logic
        
        private float _minSpeed;
        private float _maxSpeed;
        private float _speed;
        [SerializeField] private float _minDefaultSpeed = 6;
        private float _animationSpeed = 1f;

        public float SpeedMin { get { return _minSpeed; } set { _minSpeed = value; } }

        /// <summary>
        /// Setting the maximum re-rolls the current speed from the present SpeedMin, so SpeedMin
        /// should be assigned first. For example, min 6 and max 12 may roll 9, giving an animation
        /// speed of 9 / 6 = 1.5 with the default divisor.
        /// </summary>
        public float SpeedMax
        {
            get { return _maxSpeed; }
            set
            {
                _maxSpeed = value;
                _speed = UnityEngine.Random.Range(SpeedMin, SpeedMax);
                _animationSpeed = _speed / _minDefaultSpeed;
            }
        }
        #endregion
        public void Init(Animations.KingBrickAnimator kingBrickAnimator)
        {
            _animator = kingBrickAnimator;
        }

        public void MoveToLeft()
        {
            Move(new []{_leftPosition});
        }
        
        public void MoveToCenter()
        {
            // Only x is averaged; y and z are copied from the left position.
            var center = new Vector3((_rightPosition.x + _leftPosition.x) * 0.5f, _leftPosition.y, _leftPosition.z);
            Move(new []{center});
        }
        
        public void MoveToRight()
        {
            Move(new []{_rightPosition});
        }

        /// <summary>
        /// These points are appended to any targets still queued, so an unfinished move completes
        /// before these are visited.
        /// </summary>
        public void MoveBack(Vector3[] points)
        {
            Move(points);
        }
        
        /// <summary>
        /// Setting _targetToMove to the current position makes the next Update treat the target as
        /// reached and dequeue the first point, which also sets the direction flags. An empty array
        /// therefore ends in Stop and OnEnd on the next frame.
        /// </summary>
        private void Move(Vector3[] points)
        {
            for (var i = 0; i < points.Length; i++)
            {
                _targetPositions.Enqueue(points[i]);
            }
            _targetToMove = Position;
            IsMove = true;
            _speed = UnityEngine.Random.Range(SpeedMin, SpeedMax);
            _animationSpeed = _speed / _minDefaultSpeed;
            _isChanged = true;
            
        }

        /// <summary>
        /// Called by Update once the queue is exhausted.
        /// </summary>
        public void Stop()
        {
            IsMove = false;
            KingBrickAnimator.Animator.speed = 1;
            KingBrickAnimator.IsMoveLeft = _isMoveLeft = false;
            KingBrickAnimator.IsMoveRight = _isMoveRight = false;
            OnEnd.Invoke();
        }
        
        private void Update()
        {
            if (!IsMove)
            {
                KingBrickAnimator.Animator.speed = 1;
                return;
            }
            if (IsPause)
            {
                KingBrickAnimator.Animator.speed = 1;
                KingBrickAnimator.IsMoveLeft = false;
                KingBrickAnimator.IsMoveRight = false;
                return;
            }
            // The position only advances while layer 0's current clip is the move clip, so the
            // brick waits for the animator to enter walking before it travels.
            if (KingBrickAnimator.Animator.GetCurrentAnimatorClipInfo(0).Length > 0)
            {
                if (KingBrickAnimator.Animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == MoveClipName)
                {
                    Position = Vector3.MoveTowards(Position, _targetToMove, _speed * Time.deltaTime);
                    KingBrickAnimator.Animator.speed = _animationSpeed;
                }
            }
            
            if (Position == _targetToMove)
            {
                if (_targetPositions.Count > 0)
                {
                    _targetToMove = _targetPositions.Dequeue();
                    // Equal x counts as moving left, so exactly one of the two flags is true after
                    // a dequeue.
                    _isMoveLeft = Position.x >= _targetToMove.x;
                    _isMoveRight = Position.x < _targetToMove.x;
                    _isChanged = true;
                }
                else
                {
                    Stop();
                    return;
                }
            }

            if (_isChanged)
            {
                _isChanged = false;
                KingBrickAnimator.IsMoveLeft = _isMoveLeft;
                KingBrickAnimator.IsMoveRight = _isMoveRight;
            }
        }
    }
}
