/*
 * Reacts to three persistent events that it polls every frame: HammerReleased pauses the entity's
 * looping sound, HammerReturned resumes it, and WeaponDestroyedByLikho spawns DestroyVFX and
 * recycles the object.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class ZaldezoHammerBehaviour : DorvinoBehaviour
    {
        public GameObject DestroyVFX;
        private const string UniqueName = "ZaldezoHammerBehaviour";
        DorvinoBusSystem.FrameEventCallback OnHammerDestroyed_cb;
        DorvinoBusSystem.FrameEventCallback OnPauseSound_cb;
        DorvinoBusSystem.FrameEventCallback OnUnpauseSound_cb;
        public override void GetReferences()
        {
            // The delegates are built once here and reused, since passing the method group each
            // frame would create a new delegate on every call.
            OnHammerDestroyed_cb = OnHammerDestroyed;
            OnPauseSound_cb = OnPauseSound;
            OnUnpauseSound_cb = OnUnpauseSound;
            base.GetReferences();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            var name = UniqueName + GetInstanceID();
            // The destruction event is polled under the shared constant key, and the other two
            // under a key with the instance id appended.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.WeaponDestroyedByLikho, UniqueName, OnHammerDestroyed_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HammerReleased, name, OnPauseSound_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HammerReturned, name, OnUnpauseSound_cb);
        }

        private void OnPauseSound(DorvinoEventArgs args)
        {
            GetComponent<EntitySoundEffects>().LoopSoundFMODEvent.setPaused(true);
        }
        private void OnUnpauseSound(DorvinoEventArgs args)
        {
            GetComponent<EntitySoundEffects>().LoopSoundFMODEvent.setPaused(false);
        }

        private void OnHammerDestroyed(DorvinoEventArgs args)
        {
            if(DestroyVFX) DestroyVFX.Spawn(transform.position);

            gameObject.Recycle();
        }
    }
}
