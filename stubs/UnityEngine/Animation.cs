// Stand-in for the Unity engine: Animator (triggers, bools and states start the host's clips and clip events), legacy Animation, ParticleSystem (plain state).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        UnscaledTime = 2
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController()
        {
        }

        public RuntimeAnimatorController(string name)
        {
            this.name = name;
        }

        public AnimationClip[] animationClips =>
            Animator.Clips.TryGetValue(name, out var clips) ? clips.Values.Distinct().ToArray() : new AnimationClip[0];
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        private class Pending
        {
            public string Method;
            public float Remaining;
        }

        internal static readonly Dictionary<string, Dictionary<string, List<(string, float)>>> ClipEvents =
            new Dictionary<string, Dictionary<string, List<(string, float)>>>();
        internal static readonly Dictionary<string, Dictionary<string, AnimationClip>> Clips = new Dictionary<string, Dictionary<string, AnimationClip>>();
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
        private static readonly HashSet<Animator> Ticking = new HashSet<Animator>();

        private readonly List<Pending> _pending = new List<Pending>();
        private string _clipSource;
        private AnimationClip _clip;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        public bool isInitialized => runtimeAnimatorController != null && ClipEvents.ContainsKey(runtimeAnimatorController.name)
            && Alive(gameObject) && gameObject.activeInHierarchy;

        public static int StringToHash(string name)
        {
            unchecked
            {
                var h = (int)2166136261;
                foreach (var ch in name)
                {
                    h = (h ^ ch) * 16777619;
                }
                Names[h] = name;
                return h;
            }
        }

        private static string NameOf(int id) => Names.TryGetValue(id, out var n) ? n : id.ToString();

        public void SetTrigger(string name) => Fire(name);

        public void SetTrigger(int id) => Fire(NameOf(id));

        public void ResetTrigger(string name)
        {
        }

        public void ResetTrigger(int id)
        {
        }

        public void SetBool(string name, bool value)
        {
            if (value)
            {
                EnterClip(name);
            }
            else if (_clipSource == name)
            {
                _clip = null;
                _clipSource = null;
            }
        }

        public void SetBool(int id, bool value) => SetBool(NameOf(id), value);

        public void SetInteger(string name, int value)
        {
        }

        public void SetInteger(int id, int value)
        {
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Fire(stateName);

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            _clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = _clip } };

        private void EnterClip(string name)
        {
            if (runtimeAnimatorController != null && Clips.TryGetValue(runtimeAnimatorController.name, out var clips) && clips.TryGetValue(name, out var clip))
            {
                _clip = clip;
                _clipSource = name;
            }
        }

        private void Fire(string name)
        {
            EnterClip(name);
            if (runtimeAnimatorController == null || !Alive(gameObject) || !gameObject.activeInHierarchy
                || !ClipEvents.TryGetValue(runtimeAnimatorController.name, out var table) || !table.TryGetValue(name, out var events))
            {
                return;
            }
            _pending.Clear();
            _pending.AddRange(events.Select(e => new Pending { Method = e.Item1, Remaining = e.Item2 }));
            Ticking.Add(this);
        }

        internal override void EngineDisable()
        {
            if (!Alive(gameObject) || !gameObject.activeInHierarchy)
            {
                _pending.Clear();
                _clip = null;
            }
        }

        internal static void Tick()
        {
            foreach (var a in Ticking.ToList())
            {
                if (!Alive(a) || a._pending.Count == 0)
                {
                    Ticking.Remove(a);
                    continue;
                }
                if (!a.isActiveAndEnabled)
                {
                    continue;
                }
                var dt = (a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time._deltaTime) * a.speed;
                foreach (var p in a._pending.ToList())
                {
                    p.Remaining -= dt;
                    if (p.Remaining <= 1e-6f && a._pending.Remove(p) && Alive(a))
                    {
                        Messages.SendToAll(a.gameObject, p.Method, null);
                    }
                }
            }
        }

        internal static void ResetAll()
        {
            ClipEvents.Clear();
            Clips.Clear();
            Ticking.Clear();
        }
    }

    public sealed class AnimationState
    {
        public float speed { get; set; } = 1f;
    }

    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                if (_states.TryGetValue(name, out var state))
                {
                    return state;
                }
                return clip != null && clip.name == name ? _states[name] = new AnimationState() : null;
            }
        }
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float _duration = 5f;
        [SerializeField] private MinMaxGradient _startColor = new MinMaxGradient(Color.white);
        private bool _playing;
        private bool _paused;

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                colorMin = colorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                colorMin = min;
                colorMax = max;
            }

            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float duration
            {
                get => _system._duration;
                set => _system._duration = value;
            }

            public MinMaxGradient startColor
            {
                get => _system._startColor;
                set => _system._startColor = value;
            }
        }

        public MainModule main => new MainModule(this);

        public int particleCount { get; private set; }

        public bool isPlaying => _playing && !_paused;

        private IEnumerable<ParticleSystem> Systems(bool withChildren) =>
            withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps._playing = true;
                ps._paused = false;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps._paused = ps._playing;
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.particleCount = 0;
            }
        }

        public void Emit(int count) => particleCount += count;
    }
}
