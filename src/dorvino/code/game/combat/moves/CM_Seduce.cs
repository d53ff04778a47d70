/*
 * Pulls the current target toward the caster on the "Peak" event. If the target is an Entity
 * within EffectiveActionRange, it gets a 3.5 s "seduced" status effect and its active move is
 * force-cancelled. A pushback event on the pull curve then drags it in while it loops an
 * animation. OnCombatMoveEnd clears the target's pushed-back state, but only if a pull started.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    class CM_Seduce : CombatMoveScript
    {
        public GameObject VFXSeducePrefab;
        bool pulling;
        private Entity enemy;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName != "Peak")
                return;

            PullZaldezo();
        }

        private void PullZaldezo()
        {
            if (!state.CurrentTarget)
                return;

            enemy = state.CurrentTarget.GetComponent<Entity>();

            if (!enemy)
                return;

            // Points from the target to the caster; its length serves both as the range check and
            // as the pull distance.
            Vector3 dirAndDistance = sourceEntity.transform.position - state.CurrentTarget.position;
            float distance = dirAndDistance.magnitude;

            // make sure target is in range
            if (distance > settings.EffectiveActionRange)
                return;

            AddVFX(enemy);

            pulling = true;
            // The caster's weight divided by 100, so 50 becomes 0.5.
            float weight = movementData.Weight;
            weight /= 100;

            var combatMoves = enemy.GetComponent<CombatMoves>();
            combatMoves.ForceCancelActiveMove(false);
            // The pull stops 2 units short of the caster, with a 0.1 floor: from 5 away it pulls
            // 3, from 1.5 away it pulls 0.1. PusherPosition is the caster mirrored through the
            // target, so a caster at (0,0) and a target at (4,0) give (8,0).
            enemy.PostSelfEvent(DorvinoEvents.PushbackEvent, new PushbackEventArgs
            {
                Distance = Mathf.Max(distance - 2, 0.1f),
                PusherPosition = state.CurrentTarget.position - dirAndDistance,
                PushbackCurve = Globals.Instance.GameFeelTweakables.PullCurve,
                PusherWeight = weight
            });
            // Targets tagged "zaldezo" loop "blushing"; all others loop "idle".
            string animation = enemy.HasTag("zaldezo") ? "blushing" : "idle";
            enemy.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs
            {
                AnimationName = animation,
                Loop = true,
                TimeScale = 1f
            });
        }

        void AddVFX(Entity entity)
        {
            DorvinoBusSystem bus = Globals.Instance.Events;
            // Posted as a persistent event on the global bus, naming the entity in its arguments.
            bus.PostPersistentEvent(DorvinoEvents.NewStatusEffect, new StatusEffectEventArgs
            {
                Entity = entity,
                Duration = 3.5f,
                EffectName = "seduced"
            });
        }

        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();

            if (!pulling)
                return;
            // The flag is cleared first, so a later end call does not touch the enemy again.
            pulling = false;

            var charState = enemy.GetComponent<CharacterState>();
            charState.RemovePushedBackState();
        }
    }
}
