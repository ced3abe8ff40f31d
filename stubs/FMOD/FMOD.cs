// Stand-in for the FMOD Studio API and its Unity integration (FMOD, FMOD.Studio, FMODUnity):
// no sound, but events and buses keep their state and print "[music] ..." lines. An event plays
// from start() until stop(); one Bus object per path prints the volume set. Handles are classes.
using System.Collections.Generic;
using System.Globalization;

namespace FMOD {
    public enum RESULT { OK, ERR_INVALID_HANDLE }
}

namespace FMOD.Studio {
    public enum PLAYBACK_STATE { PLAYING, STOPPED }
    public enum STOP_MODE { ALLOWFADEOUT }

    public struct CPU_USAGE { }

    public class EventInstance {
        PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        bool valid = true;
        readonly string path;

        internal EventInstance(string path) { this.path = path; }

        public RESULT start() {
            if (!valid) return RESULT.ERR_INVALID_HANDLE;
            state = PLAYBACK_STATE.PLAYING;
            UnityEngine.Engine.Print("[music] start " + path);
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode) {
            if (!valid) return RESULT.ERR_INVALID_HANDLE;
            if (state == PLAYBACK_STATE.PLAYING) UnityEngine.Engine.Print("[music] stop " + path);
            // Stops at once whatever the mode, whereas in FMOD ALLOWFADEOUT lets the event fade
            // out and pass through a STOPPING state first.
            state = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        /// <summary>Frees the instance; a playing one keeps playing until stopped, as in FMOD.</summary>
        public RESULT release() {
            // A playing instance stays valid here even after a later stop(), whereas FMOD destroys
            // a released instance once it stops.
            if (state != PLAYBACK_STATE.PLAYING) valid = false;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state) {
            state = this.state;
            return valid ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    public class Bus {
        readonly string path;

        internal Bus(string path) { this.path = path; }

        public RESULT setVolume(float volume) {
            UnityEngine.Engine.Print("[music] bus " + path + " volume " + volume.ToString("0.00", CultureInfo.InvariantCulture));
            return RESULT.OK;
        }
    }

    public class System {
        readonly Dictionary<string, Bus> buses = new Dictionary<string, Bus>();

        public RESULT getBus(string path, out Bus bus) {
            if (!buses.TryGetValue(path, out bus)) {
                bus = new Bus(path);
                buses[path] = bus;
            }
            return RESULT.OK;
        }

        public RESULT getCPUUsage(out CPU_USAGE usage) {
            usage = new CPU_USAGE();
            return RESULT.OK;
        }
    }
}

namespace FMODUnity {
    [global::System.AttributeUsage(global::System.AttributeTargets.Field)]
    public class EventRefAttribute : global::System.Attribute { }

    public class RuntimeManager : UnityEngine.MonoBehaviour {
        static FMOD.Studio.System studioSystem;

        static RuntimeManager() { UnityEngine.Engine.Resetting += () => studioSystem = null; }

        public static FMOD.Studio.System StudioSystem {
            get {
                if (studioSystem == null) studioSystem = new FMOD.Studio.System();
                return studioSystem;
            }
        }

        public static FMOD.Studio.EventInstance CreateInstance(string path) {
            return new FMOD.Studio.EventInstance(path);
        }
    }
}
