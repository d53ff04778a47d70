/*
 * A timed damaging puddle. When globals load, it spawns a circular damager under itself and
 * configures it with attack values computed from its own Damager. Each update it adds game time
 * until Duration is reached, then requests the death animation once. It loops idle after its
 * appear animation, and it recycles the spawned damager when a GoToCutscene persistent event
 * arrives.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class CorruptedWolfBitePuddle : DorvinoBehaviour
    {
        public LayerMask TargetMask;
        public float Duration = 5;
        private string UniqueID = "CorruptedWolfBitePuddle";


        private DamagerID damagerID;
        private float timeLapse = 0;
        private bool deathTriggered = false;
        private DamagerAttackScript damagerScript;
        private Damager damager;
        private DorvinoBusSystem.FrameEventCallback OnGoToCutscene_cb;

        protected override void OnGlobalsLoaded()
        {
            base.OnGlobalsLoaded();

            // The instance ID replaces the default key, so each puddle passes its own identifier
            // to ProcessPersistentEvents rather than one shared by every puddle.
            UniqueID = GetInstanceID().ToString();

            var prefabPool = Globals.Content.Damagers.GetById("Circular");
            damagerID = prefabPool.Spawn<DamagerID>(transform);
            damagerScript = damagerID.GetComponent<DamagerAttackScript>();
            damager = GetComponent<Damager>();

            // The method group is stored once as a delegate, so every update passes the same
            // callback object.
            OnGoToCutscene_cb = OnGoToCutscene;

            var attackValues = CombatRules.ComputeAttackValues(entity, damager, null);
            damagerScript.SetProperties(damager.DamagerData, attackValues, new CombatMoveInstanceData(), 1f);
            damagerScript.Configure(entity, new CombatMoveData(), Vector2.zero, TargetMask, null);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();


            timeLapse += DorvinoTime.GetElapsedGameTime(entity);

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GoToCutscene, UniqueID, OnGoToCutscene_cb);

            // deathTriggered makes the death animation request happen only once, even though
            // timeLapse keeps growing afterwards.
            if (!this.deathTriggered && timeLapse >= Duration)
            {
                this.deathTriggered = true;
                entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs() { AnimationName = "death", Loop = false });
            }

        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            // Once death has started, a late appear completion no longer switches the animation
            // back to idle.
            if (this.deathTriggered == false && eventId == DorvinoEvents.AnimationEvent)
            {
                var info = eventArgs as AnimationEventArgs;
                if (info.AnimationName == "appear" && info.AnimationEvent == "Complete")
                {
                    entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs() { AnimationName = "idle", Loop = true });
                }
            }
        }

        private void OnGoToCutscene(DorvinoEventArgs eventArgs)
        {
            // Unity's object check skips recycling when the damager is null or already destroyed.
            if (damagerID)
            {
                damagerID.Recycle<DamagerID>();
            }
        }
    }
}
