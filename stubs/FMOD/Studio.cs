// Stand-in for FMOD Studio (FMOD, FMOD.Studio): handles to events and buses that keep their state.
// No sound is made. An event instance runs along its timeline on the frame loop (unscaled time):
// start -> PLAYING, the end of a non-looping event or stop -> STOPPED; a released instance goes away
// once it has stopped. Buses keep their volume, which scales the events under them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
        ERR_EVENT_NOTFOUND
    }

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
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

    public struct EventInstance
    {
        public IntPtr handle;

        internal EventInstance(IntPtr handle)
        {
            this.handle = handle;
        }

        private StudioState.Instance Obj => StudioState.GetInstance(handle);

        public bool isValid() => Obj != null;

        public void clearHandle() => handle = IntPtr.Zero;

        public RESULT start()
        {
            StudioState.Instance i = Obj;
            if (i == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            // The instance reports PLAYING as soon as start returns in this stub, while FMOD
            // Studio reports STARTING until its next update has processed the start.
            i.state = PLAYBACK_STATE.PLAYING;
            i.position = 0f;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            StudioState.Instance i = Obj;
            if (i == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (i.state != PLAYBACK_STATE.STOPPED)
            {
                // An allowed fade-out here lasts exactly one tick of the frame loop, after which
                // Tick sets STOPPED; FMOD Studio instead keeps the instance STOPPING for as long
                // as the event's fade-out or release takes.
                i.state = mode == STOP_MODE.IMMEDIATE ? PLAYBACK_STATE.STOPPED : PLAYBACK_STATE.STOPPING;
            }
            StudioState.Collect(i);
            return RESULT.OK;
        }

        public RESULT release()
        {
            StudioState.Instance i = Obj;
            if (i == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            i.released = true;
            StudioState.Collect(i);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            StudioState.Instance i = Obj;
            state = i != null ? i.state : PLAYBACK_STATE.STOPPED;
            return i != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setVolume(float volume)
        {
            StudioState.Instance i = Obj;
            if (i == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (volume < 0f)
            {
                return RESULT.ERR_INVALID_PARAM;
            }
            i.volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume, out float finalVolume)
        {
            StudioState.Instance i = Obj;
            volume = i != null ? i.volume : 0f;
            finalVolume = i != null ? i.volume * StudioState.BusVolume(i.evt.bus) : 0f;
            return i != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setPaused(bool paused)
        {
            StudioState.Instance i = Obj;
            if (i == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            i.paused = paused;
            return RESULT.OK;
        }
    }

    public struct Bus
    {
        internal string path;

        internal Bus(string path)
        {
            this.path = path;
        }

        private StudioState.BusState Obj => path != null ? StudioState.GetBus(path, false) : null;

        public bool isValid() => Obj != null;

        public void clearHandle() => path = null;

        public RESULT setVolume(float volume)
        {
            StudioState.BusState b = Obj;
            if (b == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            b.volume = Mathf.Max(0f, volume);
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume, out float finalVolume)
        {
            StudioState.BusState b = Obj;
            volume = b != null ? b.volume : 0f;
            finalVolume = b != null ? StudioState.BusVolume(b.path) : 0f;
            return b != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT stopAllEvents(STOP_MODE mode)
        {
            StudioState.BusState b = Obj;
            if (b == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            foreach (StudioState.Instance i in StudioState.InstancesUnder(b.path))
            {
                new EventInstance(i.handle).stop(mode);
            }
            return RESULT.OK;
        }
    }

    public struct System
    {
        public RESULT getBus(string path, out Bus bus)
        {
            StudioState.BusState b = StudioState.GetBus(path, true);
            bus = b != null ? new Bus(b.path) : default;
            return b != null ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }
    }

    // The state behind the handles; EngineLoop.Reset clears it.
    internal static class StudioState
    {
        private static readonly Dictionary<string, Event> events = new Dictionary<string, Event>();
        private static readonly Dictionary<string, BusState> buses = new Dictionary<string, BusState>();
        private static readonly Dictionary<long, Instance> instances = new Dictionary<long, Instance>();
        private static long nextHandle = 1;
        private static bool ticking;

        static StudioState()
        {
            EngineLoop.ResetHandlers += Clear;
        }

        internal sealed class Event
        {
            public string path;
            public float length;
            public bool loop;
            public string bus;
        }

        internal sealed class BusState
        {
            public string path;
            public float volume = 1f;
        }

        internal sealed class Instance
        {
            public IntPtr handle;
            public Event evt;
            public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
            public float position;
            public float volume = 1f;
            public bool paused;
            public bool released;
            public Transform attachedTo;
            public FMOD.ATTRIBUTES_3D attributes;
        }

        internal static void AddEvent(string path, float length, bool loop, string bus)
        {
            var e = new Event { path = path, length = Mathf.Max(0f, length), loop = loop, bus = string.IsNullOrEmpty(bus) ? "bus:/" : bus };
            events[path] = e;
            GetBus(e.bus, true);
        }

        internal static Event GetEvent(string path) => path != null && events.TryGetValue(path, out Event e) ? e : null;

        internal static Instance GetInstance(IntPtr handle)
        {
            return handle != IntPtr.Zero && instances.TryGetValue(handle.ToInt64(), out Instance i) ? i : null;
        }

        internal static EventInstance NewInstance(Event e)
        {
            var i = new Instance { handle = new IntPtr(nextHandle++), evt = e };
            instances[i.handle.ToInt64()] = i;
            if (!ticking)
            {
                ticking = true;
                EngineLoop.AddTicker(Tick);
            }
            return new EventInstance(i.handle);
        }

        // Buses are hierarchical ("bus:/SFX/Ambient" lies under "bus:/SFX" and "bus:/"); any bus path exists.
        internal static BusState GetBus(string path, bool create)
        {
            if (path == null || !path.StartsWith("bus:/"))
            {
                return null;
            }
            path = path.Length > 5 ? path.TrimEnd('/') : path;
            if (!buses.TryGetValue(path, out BusState b) && create)
            {
                b = new BusState { path = path };
                buses[path] = b;
            }
            return b;
        }

        internal static float BusVolume(string busPath)
        {
            float v = 1f;
            foreach (BusState b in buses.Values)
            {
                if (Under(busPath, b.path))
                {
                    v *= b.volume;
                }
            }
            return v;
        }

        internal static List<Instance> InstancesUnder(string busPath)
        {
            var list = new List<Instance>();
            foreach (Instance i in instances.Values)
            {
                if (Under(i.evt.bus, busPath))
                {
                    list.Add(i);
                }
            }
            return list;
        }

        internal static void Collect(Instance i)
        {
            if (i.released && i.state == PLAYBACK_STATE.STOPPED)
            {
                instances.Remove(i.handle.ToInt64());
            }
        }

        private static void Clear()
        {
            events.Clear();
            buses.Clear();
            instances.Clear();
        }

        private static bool Under(string busPath, string ancestor)
        {
            return ancestor == "bus:/" || busPath == ancestor || busPath.StartsWith(ancestor + "/");
        }

        private static void Tick()
        {
            float dt = Time.unscaledDeltaTime;
            foreach (Instance i in new List<Instance>(instances.Values))
            {
                if (i.attachedTo != null)
                {
                    Vector3 p = i.attachedTo.position;
                    i.attributes.position = new FMOD.VECTOR { x = p.x, y = p.y, z = p.z };
                }
                if (i.state == PLAYBACK_STATE.STOPPING)
                {
                    i.state = PLAYBACK_STATE.STOPPED;
                }
                else if (i.state == PLAYBACK_STATE.PLAYING && !i.paused)
                {
                    i.position += dt;
                    if (i.position >= i.evt.length)
                    {
                        if (!i.evt.loop)
                        {
                            i.position = i.evt.length;
                            i.state = PLAYBACK_STATE.STOPPED;
                        }
                        else if (i.evt.length > 0f)
                        {
                            i.position %= i.evt.length;
                        }
                    }
                }
                Collect(i);
            }
        }
    }
}
