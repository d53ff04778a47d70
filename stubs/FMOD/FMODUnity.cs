// Stand-in for the FMOD for Unity integration (FMODUnity): RuntimeManager and the inspector attribute.
// Events exist once the host names them with RuntimeManager.RegisterEvent (path, length, loop, bus),
// as a loaded bank would; creating an unknown event throws EventNotFoundException. Any "bus:/" path is a bus.
// EngineLoop.Reset forgets every event, bus and instance.
using System;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : PropertyAttribute
    {
    }

    public class EventNotFoundException : Exception
    {
        public string Path;

        public EventNotFoundException(string path) : base("[FMOD] Event not found '" + path + "'")
        {
            Path = path;
        }
    }

    public class BusNotFoundException : Exception
    {
        public string Path;

        public BusNotFoundException(string path) : base("[FMOD] Bus not found '" + path + "'")
        {
            Path = path;
        }
    }

    public static class RuntimeManager
    {
        public static FMOD.Studio.System StudioSystem => default;

        // Banks load at once, so none is ever pending.
        public static bool HasBanksLoaded => true;

        // Host entry: makes an event exist, as if its bank were loaded. A looping event of length 0 plays until stopped.
        public static void RegisterEvent(string path, float lengthSeconds = 0f, bool loop = false, string bus = "bus:/")
        {
            StudioState.AddEvent(path, lengthSeconds, loop, bus);
        }

        public static EventInstance CreateInstance(string path)
        {
            StudioState.Event e = StudioState.GetEvent(path);
            if (e == null)
            {
                throw new EventNotFoundException(path);
            }
            return StudioState.NewInstance(e);
        }

        // The instance follows the transform's position each frame until it goes away.
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody2D rigidBody2D)
        {
            StudioState.Instance i = StudioState.GetInstance(instance.handle);
            if (i != null && transform != null)
            {
                i.attachedTo = transform;
                Vector3 p = transform.position;
                i.attributes.position = new FMOD.VECTOR { x = p.x, y = p.y, z = p.z };
            }
        }

        public static Bus GetBus(string path)
        {
            if (StudioSystem.getBus(path, out Bus bus) != FMOD.RESULT.OK)
            {
                throw new BusNotFoundException(path);
            }
            return bus;
        }
    }
}
