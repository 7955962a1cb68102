/*
 * Lets the king brick leap to the end of one of its configured paths. IsHaveJumpPositions
 * box-casts along each path, keeps the clear ones and picks one at random. Jump then records the
 * start and end and raises the animator's jump flag, but the arc starts only when the animator's
 * OnsupperJumpAnimation event calls CanJump, and Update skips frames while the king is walking.
 * The brick follows a curved arc, lands exactly on the end position, triggers a boss shake and
 * raises OnEnd. Init must run first because every property reads through the king brick.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Helpers;
using UnityEngine;

public class KingJumpBehaviour : MonoBehaviour
{
    [SerializeField] private Path[] _paths = new Path[0];
    [SerializeField] private BoxCollider _collider;
    [SerializeField] private AnimationCurve _curve;
    [Range(0, 1)] [SerializeField] private float _jumpDownOffset;
    private readonly List<Path> _pathsToJump = new List<Path>();
    private bool _isMove;
    private bool _isPause;
    private Welvalin.Bricks.King.KingBrick _kingBrick;
    private Path _currentPath;
    private Vector3 _startJumpPosition;
    [SerializeField] private float _jumpSpeed;
    private Vector3 _targetJumpPosition;
    private Transform _transform;
    public Path[] Paths { get { return _paths; } set { _paths = value; } }
    public bool IsMove { get { return _isMove; } set { _isMove = value; } }
    public QAction OnEnd = new QAction();
    private Transform Transform {  get { return _transform ?? (_transform = transform); } }
    private Vector3 Position { get { return Transform.position; } set { Transform.position = value; } }
    private float _startTime;
    private float _jumpTimeLength;
    private Welvalin.Bricks.King.KingBrick KingBrick { get { return _kingBrick; } }
    private Welvalin.Bricks.Animations.KingBrickAnimator KingBrickAnimator { get { return KingBrick.KingBrickAnimator; } }
    private Welvalin.Bricks.King.KingMoveBehaviour KingMoveBehaviour { get { return KingBrick.KingMoveBehaviour; } }
    private Welvalin.Arkanoid.Level Level  { get { return KingBrick.Level; } }
    public BoxCollider BoxCollider { get { return _collider; } }
    /// <summary>
    /// Returns the points of the most recently chosen path, or null before any path has been
    /// chosen.
    /// </summary>
    public Vector3[] LastPath
    {
        get { return _currentPath == null ? null : _currentPath.Points; }
    }

    public void Init(Welvalin.Bricks.King.KingBrick kingBrick)
    {
        _kingBrick = kingBrick;
        KingBrickAnimator.OnsupperJumpAnimation += CanJump;
    }
    /// <summary>
    /// If no path is clear, this returns false and leaves _currentPath as it was, so Jump should
    /// only follow a true result.
    /// </summary>
    public bool IsHaveJumpPositions()
    {
        _pathsToJump.Clear();
        
        for (var i = 0; i < Paths.Length; i++)
        {
            if (IsPathAvailable(Paths[i].Points))
            {
                _pathsToJump.Add(Paths[i]);
            }
        }

        if (_pathsToJump.Any())
        {
            var rnd = new System.Random();
            // Sorting by random keys shuffles the list, and taking the first element picks one
            // clear path at random.
            var temp = _pathsToJump.OrderBy(x => rnd.Next()).ToArray();
            _currentPath = temp[0];
            
            return true;
        }
        return false;
    }
    public void Jump()
    {
        KingBrickAnimator.IsJump = true;
        _isCanJump = false;
        IsMove = true;
        _startJumpPosition = Position;
        _targetJumpPosition = _currentPath.EndPosition;
        // This value is a distance, not a time; Update divides it by _jumpSpeed, so a 6-unit jump
        // at speed 3 lasts 2 seconds.
        _jumpTimeLength = Vector3.Distance(_startJumpPosition, _targetJumpPosition);
    }

    private void CanJump()
    {
        // The arc timer starts here, not in Jump, so the flight begins on the animator's event.
        _isCanJump = true;
        _startTime = Time.time;
    }
    
    /// <summary>
    /// Casts the collider-sized box from each later point back toward the earlier one over the
    /// segment length, raised by the collider's centre height. Any hit that is not the king's own
    /// collider and not tagged Wall makes the path unavailable. A path with fewer than two points
    /// has no segments and counts as clear.
    /// </summary>
    private bool IsPathAvailable(Vector3[] path)
    {
        bool isOk = true;
        var boxSize = BoxCollider.size;
        for (var i = 0; i < path.Length - 1; i++)
        {
            var distance = Vector3.Distance(path[i + 1], path[i]);
            var direction = path[i] - path[i + 1];
            var origin = path[i + 1];
            origin.y += BoxCollider.center.y;
            foreach (var raycastHit in Physics.BoxCastAll(origin, boxSize/2, direction, Quaternion.identity, distance, 512))
            {
                if (raycastHit.collider != KingBrick.Collider)
                {
                    if (!raycastHit.transform.gameObject.CompareTag("Wall"))
                    {
                        if (raycastHit.collider != KingBrick.Collider)
                        {
                            isOk = false;
                            continue;
                        }
                    }
                }
            }
        }
        return isOk;
    }
    
    private bool _isCanJump;

    private void Update()
    {
        if (KingMoveBehaviour.IsMove)
        {
            return;
        }
        if (!_isCanJump)
        {
            return;
        }
        
        // The pivot sits one unit below the midpoint. Slerp between the start and end offsets from
        // it bends the path into an arc above the straight line, and the curve remaps elapsed
        // progress.
        var center = (_startJumpPosition + _targetJumpPosition) * .5f;
        center -= new Vector3(0, 1f, 0);
        
        var startRelCenter = _startJumpPosition - center;
        var targetRelCenter = _targetJumpPosition - center;

        var timeDiff = Time.time - _startTime;
        var timeLength = _jumpTimeLength / _jumpSpeed;
        var key = timeDiff / timeLength;
        Position = Vector3.Slerp(startRelCenter, targetRelCenter, _curve.Evaluate(key));
        Position += center;
        // _jumpDownOffset, between 0 and 1, sets how far into the jump the animator's jump flag is
        // cleared.
        if (key >= _jumpDownOffset)
        {
            KingBrickAnimator.IsJump = false;
        }
        if (key >= 1)
        {
            Position = _targetJumpPosition;
            IsMove = false;
            _isCanJump = false;
            Level.ShakeController.PlayBossShake();
            OnEnd.Invoke();
        }
    }
    
    [System.Serializable]
    public class Path
    {
        public Vector3 EndPosition;
        public bool IsShow = true;
        public Color Color = Color.blue;
        public Vector3[] Points = new Vector3[0];

        /// <summary>
        /// Color and vectors go through JsonHelper, and Points is written as a JSON array in order.
        /// </summary>
        public JSONObject ToJson()
        {
            var json = new JSONObject(JSONObject.Type.OBJECT);
            
            json.AddField("IsShow", IsShow);
            json.AddField("Color", JsonHelper.ToJson(Color));
            json.AddField("EndPosition", JsonHelper.ToJson(EndPosition));

            JSONObject points = new JSONObject(JSONObject.Type.ARRAY);
            for (var i = 0; i < Points.Length; i++)
            {
                points.Add(JsonHelper.ToJson(Points[i]));
            }
            json.AddField("Points", points);

            return json;
        }
    }
}
