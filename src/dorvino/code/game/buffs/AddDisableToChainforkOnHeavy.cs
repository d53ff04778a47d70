/*
 * Changes how one named grappling-hook move behaves and punishes hooking heavier enemies. On
 * CombatMoveStarted for TargetCombatMove it writes HookBehaviourType into the CM_GrapplingHook on
 * the active move. On HookHit it gives BuffToBeAppliedOnHit to the hooked target when that target
 * is tagged enemy, sits on the Enemy layer and outweighs the buffed entity. Both events come
 * through the entity subscription made in OnApply and dropped in OnRemoved.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.combat.moves;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add disable to Chainfork")]
    class AddDisableToChainforkOnHeavy : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        public HookBehaviourType HookBehaviourType;
        public Buff BuffToBeAppliedOnHit;

        private Entity buffTarget;
        private CombatMoves cm;
        /// <summary>
        /// The weight for the comparison comes from the buffed entity's own stats, cached at apply
        /// time, not from the hook event's Source.
        /// </summary>
        private CharacterStats sourceStats;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            this.buffTarget = buffTarget;
            sourceStats= buffTarget.GetComponent<CharacterStats>();
            
            buffTarget.RegisterForEvents(OnEntityEvents);
            cm = buffTarget.GetComponent<CombatMoves>();
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            
            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }

        void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            switch (eventId)
            {
                case DorvinoEvents.CombatMoveStarted:
                    var args = (eventArgs as CombatMoveEventArgs);
                    if (args.Settings.Name == TargetCombatMove && cm)
                    {
                        var gh = cm.ActiveCombatMove.GetComponent<CM_GrapplingHook>();
                        gh.HookBehaviourType = HookBehaviourType;
                    }
                    break;
                case DorvinoEvents.HookHit:
                    var hookHitArgs = (eventArgs as HookHitEventArgs);
                    if (hookHitArgs.Source && hookHitArgs.Target && 
                        hookHitArgs.Target.HasTag("enemy"))
                    {
                        // This return leaves the whole handler, not just the switch case.
                        if (hookHitArgs.Target.gameObject.layer != LayerMask.NameToLayer("Enemy"))
                            return;
                        
                        var targetStats = hookHitArgs.Target.GetComponent<CharacterStats>();
                        // The buffed entity must be strictly lighter: weight 3 against a target of
                        // weight 5 applies the buff, while equal weights of 4 do not.
                        if (sourceStats[Stat.Weight] < targetStats[Stat.Weight])
                        {
                            var bh = hookHitArgs.Target.GetComponent<BuffHolder>();
                            if (bh)
                            {
                                bh.AddBuff(BuffToBeAppliedOnHit);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
