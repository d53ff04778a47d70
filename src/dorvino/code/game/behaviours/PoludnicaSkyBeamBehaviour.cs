/*
 * Sky beam that deals damage when its animation reports the "Peak" event of the "idle" animation.
 * It then spawns a circular damager at the beam's position. The hit values come from CombatRules
 * for SourceEntity, using this object's Damager description. The damager itself is configured with
 * the beam's own entity and TargetLayer. SourceEntity must therefore be assigned before the peak.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class PoludnicaSkyBeamBehaviour : DorvinoBehaviour
    {
        public LayerMask TargetLayer;

        [HideInInspector]
        public Entity SourceEntity;

        /// <summary>
        /// Holds only the most recently spawned damager.
        /// </summary>
        DMG_Circular damagerScript;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                AnimationEventArgs args = eventArgs as AnimationEventArgs;
                if (args.AnimationName == "idle" && args.AnimationEvent == "Peak")
                {
                    SpawnDamager();
                }
            }
        }

        void SpawnDamager()
        {
            DamagerID dID = Globals.Content.Damagers.GetById("Circular");
            var damager = dID.Spawn(this.transform.position);
            damagerScript = damager.GetComponent<DMG_Circular>();
            var dmgdesc = GetComponent<Damager>();
            // The attack values are based on SourceEntity, so damage follows the caster's stats
            // rather than the beam's own.
            var dmgval = CombatRules.ComputeAttackValues(SourceEntity, dmgdesc);

            // Passes default move-instance data and a factor of 1f.
            damagerScript.SetProperties(dmgdesc.DamagerData, dmgval, default(CombatMoveInstanceData), 1f);

            damagerScript.Configure(entity, new CombatMoveData(), Vector2.zero, TargetLayer);
        }
    }
}
