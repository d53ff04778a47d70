/*
 * While the holder performs TargetCombatMove, this keeps a "Circular" damager spawned at the
 * holder's position. Starting that move spawns it, and the next CombatMoveEnded recycles it.
 * Removing the buff also recycles any damager that is still out. The attack values come from the
 * Damager component on this effect's own GameObject, which the RequireComponent attribute
 * guarantees, combined with the holder through CombatRules.ComputeAttackValues.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using Rewired;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.user_data;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Spawn Damager On Hold Shield")]
    [RequireComponent(typeof(Damager))]
    internal class SpawnDamagerOnHoldShield : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        public LayerMask TargetLayer;

        /// <summary>
        /// Set when the damager is spawned, so only a move end after that recycles it.
        /// </summary>
        bool damagerSpawned;

        Entity buffTarget;
        /// <summary>
        /// The live damager, or null when none is out.
        /// </summary>
        DamagerID dmgGO;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            this.buffTarget = buffTarget;
            buffTarget.RegisterForEvents(OnEntityEvents);
        }


        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.UnregisterFromEvents(OnEntityEvents);

            if(dmgGO)
                dmgGO.Recycle();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);
            
            if (eventId == BuffEvent.Update)
            {
            }
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if(eventId == DorvinoEvents.CombatMoveStarted)
            {
                var data = eventArgs as CombatMoveEventArgs;
                if(data.Settings.Name == TargetCombatMove)
                {
                    damagerSpawned = true;
                    SpawnDamager();
                }
            }

            // Any move ending clears the damager, not only TargetCombatMove, as long as a damager
            // was spawned.
            if(eventId == DorvinoEvents.CombatMoveEnded && damagerSpawned)
            {
                damagerSpawned = false;
                if(dmgGO)
                {
                    dmgGO.Recycle();
                    dmgGO = null;
                }
            }
        }

        void SpawnDamager()
        {
            // Looked up by id on each spawn.
            var dmg = Globals.Content.Damagers.GetById("Circular");

            dmgGO = dmg.Spawn(buffTarget.transform.position);

            var attackScript = dmgGO.GetComponent<DamagerAttackScript>();
            var damagerTemplate = GetComponent<Damager>();
            // Computed from the holder's current stats at the moment of spawning.
            var attackData = CombatRules.ComputeAttackValues(buffTarget, damagerTemplate);

            attackScript.SetProperties(damagerTemplate.DamagerData, attackData, default(CombatMoveInstanceData), 1f);

            // The holder is configured as the damager's owner, and TargetLayer picks what it can
            // hit.
            attackScript.Configure(buffTarget, new CombatMoveData(), Vector2.zero, TargetLayer);
        }
    }
}
