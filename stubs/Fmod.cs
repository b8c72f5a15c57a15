// Stand-in for FMOD Studio and its Unity integration: event instances keep their path, state, volume, timeline
// position, parameters and 3D position; start and stop each print one line (what is heard).
using System;
using System.Collections.Generic;
using System.Linq;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }
    public struct VECTOR { public float x, y, z; }
    public struct ATTRIBUTES_3D { public VECTOR position; }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public struct EventInstance
    {
        internal class State
        {
            public string path;
            public bool playing, released;
            public float volume = 1f;
            public int timelinePosition;
            public ATTRIBUTES_3D attributes;
            public readonly SortedDictionary<string, float> parameters = new SortedDictionary<string, float>();
        }
        internal State state;

        RESULT Change(Action<State> change)
        {
            if (state == null) return RESULT.ERR_INVALID_HANDLE;
            change(state);
            return RESULT.OK;
        }
        public RESULT start() => Change(s => { s.playing = true; s.timelinePosition = 0; Console.WriteLine($"FMOD start {s.path}"); });
        /// <summary>
        /// The mode is ignored, so ALLOWFADEOUT stops at once here, where FMOD lets the event fade
        /// out.
        /// </summary>
        public RESULT stop(STOP_MODE mode) => Change(s => { s.playing = false; Console.WriteLine($"FMOD stop {s.path}"); });
        /// <summary>
        /// Release only sets a flag, so the handle keeps working; in FMOD the instance is destroyed
        /// once stopped and later calls return ERR_INVALID_HANDLE.
        /// </summary>
        public RESULT release() => Change(s => s.released = true);
        public RESULT setVolume(float volume) => Change(s => s.volume = volume);
        public RESULT setTimelinePosition(int position) => Change(s => s.timelinePosition = position);
        public RESULT setParameterValue(string name, float value) => Change(s => s.parameters[name] = value);
        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) => Change(s => s.attributes = attributes);

        public override string ToString() => state == null ? "invalid" :
            $"{state.path} {(state.playing ? "playing" : "stopped")} volume={state.volume:F2} timeline={state.timelinePosition}"
            + $" at=({state.attributes.position.x:F2}, {state.attributes.position.y:F2}, {state.attributes.position.z:F2})"
            + string.Concat(state.parameters.Select(p => $" {p.Key}={p.Value:F2}"));
    }
}

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        public static FMOD.Studio.EventInstance CreateInstance(string path) =>
            new FMOD.Studio.EventInstance { state = new FMOD.Studio.EventInstance.State { path = path } };
    }

    public static class RuntimeUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(UnityEngine.Vector3 position) =>
            new FMOD.ATTRIBUTES_3D { position = new FMOD.VECTOR { x = position.x, y = position.y, z = position.z } };
    }
}
