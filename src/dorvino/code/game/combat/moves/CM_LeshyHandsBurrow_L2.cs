/*
 * Burrowing phase for the corrupted Leshy's second stage. On the Peak event of
 * L2_hands_burrow_start it asks CorruptedLeshyBehaviour to spawn the burrowed hands, and on
 * Complete it switches to the looping burrow animation. Every update it hands persistent
 * EntityKilled events to ArmKilled, which counts kills of the two L2 arm entities and plays
 * L2_hands_burrow_end once two have been counted. Nothing in this move leaves the loop other than
 * that count.
 */
using Rewired;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
namespace dorvino.code.game.combat.moves
{
    public class CM_LeshyHandsBurrow_L2 : CombatMoveScript
    {
        /// <summary>
        /// Kept in a field so the same delegate is passed on every poll instead of a new one each
        /// frame.
        /// </summary>
        DorvinoBusSystem.FrameEventCallback OnLeshyArmKilled_cb;
        private CorruptedLeshyBehaviour CorruptedLeshyBehaviour;
        private int noOfKilledLimbs;
        /// <summary>
        /// Key passed with each poll of the persistent EntityKilled events.
        /// </summary>
        private string UniqueName = "CM_LeshyHandsBurrow_L2";
        private float timelapse;

        public override void GetReferences()
        {
            base.GetReferences();
            // Bound once here, and OnUpdate relies on it being set before the first poll.
            OnLeshyArmKilled_cb = ArmKilled;
        }

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            CorruptedLeshyBehaviour = sourceEntity.GetComponent<CorruptedLeshyBehaviour>();
            noOfKilledLimbs = 0;
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (animationName == "L2_hands_burrow_start")
            {
                // The hands are not spawned if the caster has no CorruptedLeshyBehaviour.
                if (eventName == "Peak" && CorruptedLeshyBehaviour)
                {
                    CorruptedLeshyBehaviour.SpawnBurrowHands_L2();
                }
                
            }
            if (animationName == "L2_hands_burrow_start")
            {
                if (eventName == "Complete")
                {
                    ChangeEntityAnimation("L2_hands_burrow_loop", true);
                }

            }

        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Polled during this move's update, with ArmKilled as the callback for each
            // EntityKilled event.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityKilled, UniqueName, OnLeshyArmKilled_cb);
        }

        public void ArmKilled(DorvinoEventArgs eventArgs)
        {
            EntityKilledEventArgs data = eventArgs as EntityKilledEventArgs;
            var entity = data.Entity;


            // Nothing is counted without the leshy behaviour, or when the killed entity is already
            // gone.
            if (!CorruptedLeshyBehaviour || !entity)
            {
                return;
            }

            if (entity == CorruptedLeshyBehaviour.BackArmEntity_L2 || entity == CorruptedLeshyBehaviour.FrontArmEntity_L2)
            {
                // Kills are counted, not distinct arms, so the same arm reported twice also
                // reaches 2. Every kill past the second plays the end animation again.
                noOfKilledLimbs++;
                // The counter is reset at the start of each cast of this move.
                if (noOfKilledLimbs >= 2)
                {
                    ChangeEntityAnimation("L2_hands_burrow_end", false);
                }
            }
        }
    }
}
