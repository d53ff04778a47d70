/*
 * Wakes an entity up once gameplay starts. Each frame it polls the event bus for the persistent
 * GameplayStart event under its own key. The first handling waits one second and plays the getup
 * animation, and that animation's event fully restores willpower and stamina.
 */
using System.Collections.Generic;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.game.behaviours;
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.buffs;
using dorvino.code.game.map_generation;
using dorvino.code.game.user_data.data;
using dorvino.code.game.buffs.passives;

namespace dorvino.code.game.combat.moves
{
    public class CM_WakeUp : CombatMoveScript
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimantionEvent;
        private string UniqueName = "CM_WakeUp";

        private bool wakeUpStarted = false;
        private DorvinoBusSystem.FrameEventCallback HandleGameplayStart_cb;
        void Start()
        {
            // Built once here and reused by every Update call, instead of wrapping the method in a
            // new delegate each frame. Start runs before the first Update, so the delegate is set
            // in time.
            HandleGameplayStart_cb = new DorvinoBusSystem.FrameEventCallback(HandleGameplayStart);
        }
        void Update()
        {
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GameplayStart, UniqueName, HandleGameplayStart_cb);
        }

        private void HandleGameplayStart(DorvinoEventArgs args)
        {
            // Only the first handling starts the wake-up; later ones are ignored.
            if(!this.wakeUpStarted)
            {
                this.wakeUpStarted = true;
                this.StartCoroutine(this.WakeUp());
            }
        }

        private IEnumerator WakeUp()
        {
            yield return new WaitForSeconds(1);
            this.ChangeEntityAnimation("getup", false);
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (animationName == "getup" && eventName == this.AnimantionEvent)
            {
                CharacterStats stats = this.sourceEntity.GetComponent<CharacterStats>();

                // Heals by the full MaxWillpower value and recovers the full MaxStamina value.
                stats.HealUp(stats[Stat.MaxWillpower], true, false);
                stats.RecoverStamina(stats[Stat.MaxStamina]);
            }
        }
    }
}
