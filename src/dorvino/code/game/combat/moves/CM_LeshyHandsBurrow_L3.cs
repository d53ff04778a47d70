/*
 * Runs a timed burrow phase for the owner. At the "Peak" of the start animation, the owner's
 * behaviour spawns burrow hands in the configured mode, and on "Complete" a looping animation
 * takes over. Each update drains the persistent EntityKilled and LeshyArmDissapeared events and
 * adds game time; once the time passes CMDuration, both hands are told to disappear. Killing
 * either hand damages the owner, and after two disappear events the end animation plays.
 * OnCombatMoveStart resets the counters and fetches the behaviour, so it must run before the
 * update and event handlers.
 */
using UnityEngine;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.game.components;

namespace dorvino.code.game.combat.moves
{
    public class CM_LeshyHandsBurrow_L3 : CombatMoveScript
    {
        /// <summary>
        /// Identifier passed with every ProcessPersistentEvents call made by this move.
        /// </summary>
        private string UniqueName = "CM_LeshyHandsBurrow_L3";
        private DorvinoBusSystem.FrameEventCallback OnLeshyArmKilled_cb;
        private DorvinoBusSystem.FrameEventCallback OnLeshyArmDissapeared_cb;
        /// <summary>
        /// Seconds of game time before both hands are ordered to disappear.
        /// </summary>
        public float CMDuration = 15.0f;
        public float DamagePerHandDestroyed = 10.0f;
        public LeshyHandMode LeshyHandMode = LeshyHandMode.LeshyHandModeSmash;
        private CorruptedLeshyBehaviour CorruptedLeshyBehaviour;
        /// <summary>
        /// Counts disappear events for either hand; reaching 2 plays the end animation.
        /// </summary>
        private int noOfLostLimbs;
        private float timelapse = 0;
        /// <summary>
        /// Latches once the duration elapses, so the disappear order is issued once and the timer
        /// stops advancing.
        /// </summary>
        private bool hideHands;

        public CM_LeshyHandsBurrow_L3()
        {
        }

        public override void GetReferences()
        {
            base.GetReferences();
            // The delegates are built once here and reused on every update.
            this.OnLeshyArmKilled_cb = new DorvinoBusSystem.FrameEventCallback(this.ArmKilled);
            this.OnLeshyArmDissapeared_cb = new DorvinoBusSystem.FrameEventCallback(this.ArmDissapeared);
        }

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            hideHands = false;
            noOfLostLimbs = 0;
            timelapse = 0;
            CorruptedLeshyBehaviour = sourceEntity.GetComponent<CorruptedLeshyBehaviour>();
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (animationName == "L3_hands_burrow_start" && eventName == "Peak")
            {
                if (this.CorruptedLeshyBehaviour)
                {
                    CorruptedLeshyBehaviour.SpawnBurrowHands_L3(this.LeshyHandMode);
                }
            }
            if (animationName == "L3_hands_burrow_start" && eventName == "Complete")
            {
                base.ChangeEntityAnimation("L3_hands_burrow_loop", true);
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityKilled, this.UniqueName, this.OnLeshyArmKilled_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.LeshyArmDissapeared, this.UniqueName, this.OnLeshyArmDissapeared_cb);
            if (sourceEntity && hideHands == false)
            {
                timelapse += DorvinoTime.GetElapsedGameTime(sourceEntity);

                // The comparison is strict. Example: with CMDuration 15 and steps of 0.5 s, the
                // order fires on the step that takes timelapse from 15.0 to 15.5.
                if (timelapse > CMDuration)
                {
                    hideHands = true;
                    LeshyHand_L3_Behaviour backHandBehaviour = CorruptedLeshyBehaviour.BackArmEntity_L3.GetComponent<LeshyHand_L3_Behaviour>();
                    LeshyHand_L3_Behaviour frontHandBehaviour = CorruptedLeshyBehaviour.FrontArmEntity_L3.GetComponent<LeshyHand_L3_Behaviour>();
                    backHandBehaviour.TriggerDisappear = true;
                    frontHandBehaviour.TriggerDisappear = true;
                }
            }
        }

        public void ArmKilled(DorvinoEventArgs eventArgs)
        {
            EntityKilledEventArgs realEvent = eventArgs as EntityKilledEventArgs;

            Entity killedEntity = realEvent.Entity;

            // Only the two hands currently referenced by the behaviour count; every other kill is
            // ignored.
            if (killedEntity == CorruptedLeshyBehaviour.BackArmEntity_L3 || killedEntity == CorruptedLeshyBehaviour.FrontArmEntity_L3)
            {

                CharacterStats leshyCharStats = this.sourceEntity.GetComponent<CharacterStats>();
                // The damage is skipped when it would equal or exceed current willpower. Example:
                // with willpower 10 and damage 10, nothing is applied.
                if (DamagePerHandDestroyed < leshyCharStats.CurrentWillpower)
                {
                    leshyCharStats.DealDamage(DamagePerHandDestroyed, false, null, true, 1.0f);
                }
            }
        }
        public void ArmDissapeared(DorvinoEventArgs eventArgs)
        {
            ArmDissapearedEventArgs realEvent = eventArgs as ArmDissapearedEventArgs;

            Entity killedEntity = realEvent.Entity;

            // Returns early when the move has not fetched its behaviour or the event carries no
            // entity.
            if (this.CorruptedLeshyBehaviour == null || killedEntity == null)
                return;

            if (killedEntity == CorruptedLeshyBehaviour.BackArmEntity_L3 || killedEntity == CorruptedLeshyBehaviour.FrontArmEntity_L3)
            {
                noOfLostLimbs++;
                // The counter does not track which hand disappeared, so a repeated event for the
                // same hand also counts toward the two.
                if (noOfLostLimbs >= 2)
                {
                    base.ChangeEntityAnimation("L3_hands_burrow_end", false);
                }
            }
        }
    }
}
