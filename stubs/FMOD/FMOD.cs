// Stand-in for FMOD Studio's Unity integration (FMODUnity: RuntimeManager, EventReference, RuntimeUtils)
// and its Studio API (FMOD.Studio: EventInstance, EventDescription, VCA, the Studio system): the audio
// device's part, with no banks and no sound. Every non-empty path names an event or VCA. Instances
// remember started/stopped, paused, parameters and position; global parameters and VCA volumes are
// stored. What was heard is Stubs.Audio.Played: every one-shot and every instance start, with its path.
using System;
using System.Collections.Generic;
using System.Linq;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_INVALID_PARAM, ERR_EVENT_NOTFOUND }

    public struct VECTOR
    {
        public float x, y, z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position, velocity, forward, up;
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

    [Flags]
    public enum EVENT_CALLBACK_TYPE : uint
    {
        CREATED = 0x1, DESTROYED = 0x2, STARTING = 0x4, STARTED = 0x8, RESTARTED = 0x10, STOPPED = 0x20,
        START_FAILED = 0x40, TIMELINE_MARKER = 0x800, TIMELINE_BEAT = 0x1000, ALL = 0xFFFFFFFF,
    }

    public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, IntPtr _event, IntPtr parameters);

    /// <summary>A handle onto a stand-in instance (Stubs.Audio); invalid once released and stopped, or after Engine.Reset.</summary>
    public struct EventInstance
    {
        public IntPtr handle;

        public EventInstance(IntPtr ptr) { handle = ptr; }

        private Stubs.Audio.Voice Voice => Stubs.Audio.Find(handle);

        public bool isValid() => Voice is not null;

        public RESULT start()
        {
            var v = Voice;
            if (v is null) return RESULT.ERR_INVALID_HANDLE;
            bool restart = v.State != PLAYBACK_STATE.STOPPED;
            // The state becomes PLAYING at once and only STARTED or RESTARTED is raised, whereas
            // FMOD reports STARTING after start() and raises a STARTING callback before STARTED.
            v.State = PLAYBACK_STATE.PLAYING;
            Stubs.Audio.Heard(v.Path, false, v.Position, v.Attached ? v.Attached.gameObject : null, v.Parameters);
            Stubs.Audio.Raise(v, restart ? EVENT_CALLBACK_TYPE.RESTARTED : EVENT_CALLBACK_TYPE.STARTED);
            return RESULT.OK;
        }

        /// <summary>Stops at once (a fade-out takes no time here): STOPPED callback, then freed if released.</summary>
        public RESULT stop(STOP_MODE mode)
        {
            var v = Voice;
            if (v is null) return RESULT.ERR_INVALID_HANDLE;
            Stubs.Audio.Stop(v);
            return RESULT.OK;
        }

        /// <summary>Frees the instance once it is stopped (at once when it already is).</summary>
        public RESULT release()
        {
            var v = Voice;
            if (v is null) return RESULT.ERR_INVALID_HANDLE;
            v.Released = true;
            if (v.State == PLAYBACK_STATE.STOPPED) Stubs.Audio.Free(v);
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            var v = Voice;
            if (v is null) return RESULT.ERR_INVALID_HANDLE;
            v.Paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            var v = Voice;
            paused = v is not null && v.Paused;
            return v is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            var v = Voice;
            if (v is null) return RESULT.ERR_INVALID_HANDLE;
            if (string.IsNullOrEmpty(name)) return RESULT.ERR_EVENT_NOTFOUND;
            // Any non-empty name is stored and ignoreseekspeed is ignored, whereas FMOD returns
            // ERR_EVENT_NOTFOUND for a parameter name the event does not define.
            v.Parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            value = 0f;
            var v = Voice;
            if (v is null) return RESULT.ERR_INVALID_HANDLE;
            // A parameter never set here reads as 0 with ERR_EVENT_NOTFOUND, whereas FMOD gives a
            // defined parameter's current value, which is its default until set.
            return name is not null && v.Parameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            var v = Voice;
            if (v is null) return RESULT.ERR_INVALID_HANDLE;
            // Only the position is kept, and velocity, forward and up are dropped, whereas FMOD
            // uses all of them for spatialization.
            v.Location = new Vector3(attributes.position.x, attributes.position.y, attributes.position.z);
            return RESULT.OK;
        }

        /// <summary>An invalid handle reads as STOPPED.</summary>
        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            var v = Voice;
            state = v?.State ?? PLAYBACK_STATE.STOPPED;
            return v is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getDescription(out EventDescription description)
        {
            var v = Voice;
            description = new EventDescription(v?.Path);
            return v is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask = EVENT_CALLBACK_TYPE.ALL)
        {
            var v = Voice;
            if (v is null) return RESULT.ERR_INVALID_HANDLE;
            v.Callback = callback;
            v.CallbackMask = callbackmask;
            return RESULT.OK;
        }

        public override string ToString() => Voice?.Path ?? "(invalid)";
    }

    public struct EventDescription
    {
        private readonly string _path;
        internal EventDescription(string path) { _path = path; }

        public bool isValid() => _path is not null;

        public RESULT getPath(out string path)
        {
            path = _path;
            return _path is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    /// <summary>A VCA by path; its volume (1 until set) is kept by Stubs.Audio.</summary>
    public struct VCA
    {
        private readonly string _path;
        internal VCA(string path) { _path = path; }

        public bool isValid() => _path is not null;

        public RESULT setVolume(float volume)
        {
            if (_path is null) return RESULT.ERR_INVALID_HANDLE;
            if (float.IsNaN(volume) || volume < 0f) return RESULT.ERR_INVALID_PARAM;
            Stubs.Audio.Volumes[_path] = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = _path is not null && Stubs.Audio.Volumes.TryGetValue(_path, out var v) ? v : 1f;
            return _path is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    /// <summary>The Studio system: its global parameters are kept by Stubs.Audio.</summary>
    public struct System
    {
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            if (string.IsNullOrEmpty(name)) return RESULT.ERR_EVENT_NOTFOUND;
            Stubs.Audio.Globals[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            value = 0f;
            return name is not null && Stubs.Audio.Globals.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }
    }
}

namespace FMODUnity
{
    public class EventNotFoundException : Exception
    {
        public EventNotFoundException(string path) : base("[FMOD] Event not found: " + path) { }
        public EventNotFoundException(EventReference eventReference) : this(eventReference.ToString()) { }
    }

    /// <summary>An event by path (FMOD keeps a GUID too; the stand-in has no banks to resolve it).</summary>
    [Serializable]
    public struct EventReference
    {
        public string Path;

        public bool IsNull => string.IsNullOrEmpty(Path);

        public static EventReference Find(string path) => new EventReference { Path = path };

        public override string ToString() => Path ?? "";
    }

    public static class RuntimeUtils
    {
        public static VECTOR ToFMODVector(this Vector3 vec) => new VECTOR { x = vec.x, y = vec.y, z = vec.z };

        public static ATTRIBUTES_3D To3DAttributes(this Vector3 pos) => new ATTRIBUTES_3D
        {
            position = pos.ToFMODVector(),
            forward = Vector3.forward.ToFMODVector(),
            up = Vector3.up.ToFMODVector(),
        };

        public static ATTRIBUTES_3D To3DAttributes(this Transform transform) => transform.position.To3DAttributes();
        public static ATTRIBUTES_3D To3DAttributes(this GameObject go) => go.transform.To3DAttributes();
    }

    public static class RuntimeManager
    {
        /// <summary>
        /// Always a default handle in this stub, which still works because global parameters live
        /// in Stubs.Audio, unlike FMODUnity, which returns the initialized Studio system.
        /// </summary>
        public static FMOD.Studio.System StudioSystem => default;

        public static EventInstance CreateInstance(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new EventNotFoundException(path);
            return Stubs.Audio.Create(path);
        }

        public static EventInstance CreateInstance(EventReference eventReference)
        {
            if (eventReference.IsNull) throw new EventNotFoundException(eventReference);
            return Stubs.Audio.Create(eventReference.Path);
        }

        public static void PlayOneShot(string path, Vector3 position = new Vector3())
        {
            if (string.IsNullOrEmpty(path)) Debug.LogWarning("[FMOD] Event not found: " + path);
            else Stubs.Audio.Heard(path, true, position, null, new Dictionary<string, float>());
        }

        public static void PlayOneShot(EventReference eventReference, Vector3 position = new Vector3()) =>
            PlayOneShot(eventReference.Path, position);

        public static void PlayOneShotAttached(string path, GameObject gameObject)
        {
            if (string.IsNullOrEmpty(path)) Debug.LogWarning("[FMOD] Event not found: " + path);
            else Stubs.Audio.Heard(path, true, gameObject.transform.position, gameObject, new Dictionary<string, float>());
        }

        public static void PlayOneShotAttached(EventReference eventReference, GameObject gameObject) =>
            PlayOneShotAttached(eventReference.Path, gameObject);

        /// <summary>The instance's position follows the transform from now on.</summary>
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform)
        {
            var v = Stubs.Audio.Find(instance.handle);
            if (v is not null) v.Attached = transform;
        }

        /// <summary>
        /// Any path gives a VCA here, valid unless the path is null, whereas FMODUnity throws
        /// VCANotFoundException for a path that no loaded bank holds.
        /// </summary>
        public static VCA GetVCA(string path) => new VCA(path);
    }
}

namespace Stubs
{
    /// <summary>
    /// The audio device's side of the FMOD stand-in, cleared by Engine.Reset: Played (what was heard,
    /// in order), the live instances, VCA volumes and global parameters.
    /// </summary>
    public static class Audio
    {
        /// <summary>One thing heard: a one-shot, or a start of an instance.</summary>
        public sealed class Sound
        {
            public string Path { get; internal set; }
            public bool OneShot { get; internal set; }
            /// <summary>Where it was played (the attached object's position at that moment).</summary>
            public Vector3 Position { get; internal set; }
            public GameObject Attached { get; internal set; }
            /// <summary>Time.time when it was played.</summary>
            public float Time { get; internal set; }
            /// <summary>The instance's parameters (live: values set after the start show too).</summary>
            public IReadOnlyDictionary<string, float> Parameters { get; internal set; }
            public override string ToString() => Path;
        }

        internal sealed class Voice
        {
            public long Id;
            public string Path;
            public PLAYBACK_STATE State = PLAYBACK_STATE.STOPPED;
            public bool Paused, Released;
            public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
            public Vector3 Location;
            public Transform Attached;
            public EVENT_CALLBACK Callback;
            public EVENT_CALLBACK_TYPE CallbackMask;
            public Vector3 Position => Attached ? Attached.position : Location;
        }

        public static readonly List<Sound> Played = new List<Sound>();
        public static readonly Dictionary<string, float> Volumes = new Dictionary<string, float>();
        public static readonly Dictionary<string, float> Globals = new Dictionary<string, float>();
        private static readonly Dictionary<long, Voice> Voices = new Dictionary<long, Voice>();
        private static long _next;

        static Audio() => Engine.OnReset += () =>
        {
            Played.Clear();
            Volumes.Clear();
            Globals.Clear();
            Voices.Clear();
        };

        /// <summary>The paths heard, in order.</summary>
        public static string[] Paths => Played.Select(s => s.Path).ToArray();

        /// <summary>Live (not freed) instances, of one path or all, in creation order.</summary>
        public static EventInstance[] Instances(string path = null) =>
            Voices.Values.Where(v => path is null || v.Path == path).Select(v => new EventInstance((IntPtr)v.Id)).ToArray();

        /// <summary>The event plays to its end by itself: STOPPED callback, then freed if released.</summary>
        public static void End(EventInstance instance)
        {
            if (Find(instance.handle) is Voice v) Stop(v);
        }

        /// <summary>Raises a callback on an instance as FMOD's timeline would (a marker, a beat).</summary>
        public static void Raise(EventInstance instance, EVENT_CALLBACK_TYPE type)
        {
            if (Find(instance.handle) is Voice v) Raise(v, type);
        }

        internal static EventInstance Create(string path)
        {
            var v = new Voice { Id = ++_next, Path = path };
            Voices[v.Id] = v;
            return new EventInstance((IntPtr)v.Id);
        }

        internal static Voice Find(IntPtr handle) => Voices.TryGetValue((long)handle, out var v) ? v : null;

        internal static void Heard(string path, bool oneShot, Vector3 position, GameObject attached, IReadOnlyDictionary<string, float> parameters) =>
            Played.Add(new Sound
            {
                Path = path, OneShot = oneShot, Position = position, Attached = attached,
                Time = UnityEngine.Time.time, Parameters = parameters,
            });

        internal static void Stop(Voice v)
        {
            if (v.State != PLAYBACK_STATE.STOPPED)
            {
                v.State = PLAYBACK_STATE.STOPPED;
                Raise(v, EVENT_CALLBACK_TYPE.STOPPED);
            }
            if (v.Released) Free(v);
        }

        internal static void Free(Voice v)
        {
            if (!Voices.ContainsKey(v.Id)) return;
            Raise(v, EVENT_CALLBACK_TYPE.DESTROYED);
            Voices.Remove(v.Id);
        }

        internal static void Raise(Voice v, EVENT_CALLBACK_TYPE type)
        {
            if (v.Callback is null || (v.CallbackMask & type) == 0) return;
            // The parameters pointer is always zero here, even for TIMELINE_MARKER and
            // TIMELINE_BEAT, whereas FMOD passes a pointer to the marker or beat properties for
            // those types.
            try { v.Callback(type, (IntPtr)v.Id, IntPtr.Zero); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
