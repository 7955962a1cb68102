// Stands in for FMOD Studio and its Unity integration (FMOD, FMOD.Studio, FMODUnity, pre-2.0 API): events and their parameters are kept and their playback state tracked; nothing sounds.
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE
    }

    public struct System
    {
        public RESULT mixerSuspend()
        {
            FMODUnity.RuntimeManager.MixerSuspended = true;
            return RESULT.OK;
        }

        public RESULT mixerResume()
        {
            FMODUnity.RuntimeManager.MixerSuspended = false;
            return RESULT.OK;
        }
    }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public struct System
    {
        public bool isValid() => true;
    }

    internal sealed class EventHandle
    {
        public string Path;
        public PLAYBACK_STATE State = PLAYBACK_STATE.STOPPED;
        public bool Released;
        public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
    }

    public struct EventInstance
    {
        private EventHandle _handle;

        internal EventInstance(EventHandle handle)
        {
            _handle = handle;
        }

        public string Path => _handle?.Path;

        public IReadOnlyDictionary<string, float> Parameters => _handle?.Parameters;

        public bool isValid() => _handle != null && !(_handle.Released && _handle.State == PLAYBACK_STATE.STOPPED);

        public RESULT setParameterValue(string name, float value) => Do(h => h.Parameters[name] = value);

        public RESULT start() => Do(h => h.State = PLAYBACK_STATE.PLAYING);

        public RESULT stop(STOP_MODE mode) => Do(h => h.State = PLAYBACK_STATE.STOPPED);

        public RESULT release() => Do(h => h.Released = true);

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = isValid() ? _handle.State : PLAYBACK_STATE.STOPPED;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public void clearHandle() => _handle = null;

        private RESULT Do(global::System.Action<EventHandle> change)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            change(_handle);
            if (_handle.Released && _handle.State == PLAYBACK_STATE.STOPPED)
            {
                FMODUnity.RuntimeManager.Live.Remove(this);
            }
            return RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    [global::System.AttributeUsage(global::System.AttributeTargets.Field)]
    public sealed class EventRefAttribute : global::System.Attribute
    {
    }

    public static class RuntimeManager
    {
        internal static readonly List<EventInstance> Live = new List<EventInstance>();

        public static uint BufferLenght { get; set; }
        public static int BuffersCount { get; set; }
        public static bool AllEventsPaused { get; private set; }
        public static bool MixerSuspended { get; internal set; }
        public static readonly List<string> PlayedOneShots = new List<string>();
        public static IReadOnlyList<EventInstance> Events => Live;

        public static FMOD.Studio.System StudioSystem => new FMOD.Studio.System();

        public static FMOD.System LowlevelSystem => new FMOD.System();

        public static EventInstance CreateInstance(string path)
        {
            var instance = new EventInstance(new EventHandle { Path = path });
            Live.Add(instance);
            return instance;
        }

        public static void PlayOneShot(string path, Vector3 position = default) => PlayedOneShots.Add(path);

        public static void PlayOneShot(string path, string parameterName, float parameterValue) => PlayedOneShots.Add(path);

        public static void PauseAllEvents(bool paused) => AllEventsPaused = paused;
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        [EventRef] public string Event = string.Empty;
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
        private EventInstance _instance;

        public void Play()
        {
            if (!_instance.isValid())
            {
                _instance = RuntimeManager.CreateInstance(Event);
            }
            foreach (var parameter in _parameters)
            {
                _instance.setParameterValue(parameter.Key, parameter.Value);
            }
            _instance.start();
        }

        public void Stop() => _instance.stop(STOP_MODE.ALLOWFADEOUT);

        public void SetParameter(string name, float value)
        {
            _parameters[name] = value;
            _instance.setParameterValue(name, value);
        }
    }

    public class StudioListener : MonoBehaviour
    {
        [SerializeField] private int _listenerNumber;

        public int ListenerNumber
        {
            get => _listenerNumber;
            set => _listenerNumber = value;
        }
    }
}
