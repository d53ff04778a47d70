/*
 * Reacts to the wearer's parries. On every buff Update it calls ProcessPersistentEvents for
 * ParryEffect, keyed by uniqueName, with HandleParryEvent as the callback. OnApply has to run
 * first, because it caches the wearer's CombatMoves in cm, which the handler checks. When the
 * wearer's active move is named TargetCombatMove, one random roll picks one of three effects on
 * the parry's target: the EnrangeBuff buff, a StunnedEvent lasting StunDuration, or Damage dealt
 * as pure damage.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using dorvino.code.game.behaviours;
using DG.Tweening;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using Object = System.Object;


namespace dorvino.code.game.buffs
{
    class FoolishShieldBehavior : BuffEffect
    {
        public float StunDuration = 5f;
        public float Damage = 10f;
        public Buff EnrangeBuff;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        
        /// <summary>
        /// Passed as the key to ProcessPersistentEvents, together with the ParryEffect event id.
        /// </summary>
        private string uniqueName = "FoolishShieldBehavior";

        private CombatMoves cm;
        
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            cm = buffTarget.GetComponent<CombatMoves>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);
            if (eventId == BuffEvent.Update)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ParryEffect, uniqueName,
                    HandleParryEvent);
            }
        }

        private void HandleParryEvent(DorvinoEventArgs eventArgs)
        {
            // A parry is ignored when no move is active, when a different move is active, or when
            // the wearer has no CombatMoves (cm is null).
            if (cm && cm.ActiveCombatMove != null &&
                cm.ActiveCombatMove.Settings.Name == TargetCombatMove)
            {
                // One roll decides among all three outcomes. A roll at or above 0.66 adds
                // EnrangeBuff, a roll from 0.33 up to 0.66 stuns, and a roll below 0.33 deals
                // damage. For example, a roll of 0.5 stuns the target.
                float value = UnityEngine.Random.Range(0f, 1f );
                ParryEffectArgs args = eventArgs as ParryEffectArgs;
                if (args.Target != null)
                {
                    if (value >= 0.66)
                    {
                        BuffHolder bh = args.Target.GetComponent<BuffHolder>();
                        if (bh)
                        {
                            bh.AddBuff(EnrangeBuff);
                        }
                    }
                    else if (value >= 0.33 && value < 0.66)
                    {
                        Entity entity = args.Target.GetComponent<Entity>();
                        if (entity != null)
                        {
                            entity.PostSelfEvent(DorvinoEvents.StunnedEvent, new StunnedEventArgs()
                            {
                                Duration = StunDuration,
                            });
                        }
                    }
                    else
                    {
                        Entity entity = args.Target.GetComponent<Entity>();
                        if (entity != null)
                        {
                            // Both vectors are zero and all three flags are false. The damage is
                            // tagged with this effect's Id.
                            CombatRules.DealPureDamage(entity, Damage, Vector2.zero, Vector2.zero, false, false, false, Id);
                        }
                    }
                }
               
            }
        }
    }
}
