// Stands in for Lean Touch (Lean.Touch, static-event API): the host feeds fingers in world coordinates (a tap at x, z; a drag over several frames); they are delivered only while a LeanTouch object is active.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public bool IsOverGui;
        public Vector2 ScreenDelta;
        internal Vector3 Point;

        public Ray GetRay(Camera camera = null) => new Ray(new Vector3(Point.x, LeanTouch.RayHeight, Point.z), Vector3.down);
    }

    public class LeanTouch : MonoBehaviour
    {
        public const float RayHeight = 1000f;

        private static readonly List<LeanTouch> Instances = new List<LeanTouch>();
        private readonly Queue<Action> _steps = new Queue<Action>();

        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerSet;
        public static event Action<LeanFinger> OnFingerUp;
        public static event Action<LeanFinger> OnFingerTap;

        public static LeanTouch Instance
        {
            get
            {
                Instances.RemoveAll(i => i == null);
                return Instances.Count > 0 ? Instances[0] : null;
            }
        }

        public static bool SimulateTap(float x, float z)
        {
            var finger = new LeanFinger { Point = new Vector3(x, 0f, z) };
            return Feed(() => Press(finger), () => Release(finger, true));
        }

        public static bool SimulateDrag(float x1, float z1, float x2, float z2, int frames = 10)
        {
            var finger = new LeanFinger { Point = new Vector3(x1, 0f, z1) };
            var steps = new List<Action> { () => Press(finger) };
            for (var k = 1; k <= frames; k++)
            {
                var point = new Vector3(x1 + (x2 - x1) * k / frames, 0f, z1 + (z2 - z1) * k / frames);
                steps.Add(() =>
                {
                    finger.ScreenDelta = new Vector2(point.x - finger.Point.x, point.z - finger.Point.z);
                    finger.Point = point;
                    OnFingerSet?.Invoke(finger);
                });
            }
            steps.Add(() => Release(finger, false));
            return Feed(steps.ToArray());
        }

        private static bool Feed(params Action[] steps)
        {
            var instance = Instance;
            if (instance == null)
            {
                Debug.Log("[LeanTouch] input is blocked: finger dropped");
                return false;
            }
            foreach (var step in steps)
            {
                instance._steps.Enqueue(step);
            }
            return true;
        }

        private static void Press(LeanFinger finger)
        {
            OnFingerDown?.Invoke(finger);
            OnFingerSet?.Invoke(finger);
        }

        private static void Release(LeanFinger finger, bool tap)
        {
            finger.ScreenDelta = Vector2.zero;
            OnFingerUp?.Invoke(finger);
            if (tap)
            {
                OnFingerTap?.Invoke(finger);
            }
        }

        private void OnEnable() => Instances.Add(this);

        private void OnDisable()
        {
            Instances.Remove(this);
            _steps.Clear();
        }

        private void Update()
        {
            if (_steps.Count > 0)
            {
                _steps.Dequeue()();
            }
        }
    }
}
