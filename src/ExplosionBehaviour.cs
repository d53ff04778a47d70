/*
 * Spawns a shared circular damager at the entity a tenth of a second after its idle animation
 * signals Start. The damager gets attack values computed from this entity and its own Damager
 * component, and it is aimed at TargetLayer.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using System.Collections;
using dorvino.code.game.utils;
using dorvino.code.game.combat;

public class ExplosionBehaviour : DorvinoBehaviour
{

    public LayerMask TargetLayer;
    public string Animation = "idle";

    public string AnimEvent = "start";

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        base.OnSelfEvent(eventId, eventArgs);

        if (eventId != DorvinoEvents.AnimationEvent)
        {
            return;
        }


        AnimationEventArgs aeArgs = eventArgs as AnimationEventArgs;

        // Only the literal idle animation with a Start event triggers the spawn, and every other
        // animation event passes through.
        if (aeArgs.AnimationName == "idle")
        {
            if (aeArgs.AnimationEvent == "Start")
            { 
                StartCoroutine(SpawnDamager());
            }
        }
    }

    IEnumerator SpawnDamager()
    {
        yield return new WaitForSeconds(0.1f);

        // Create It using the shared Damager Script
        DamagerID dmgCircular = Globals.Content.Damagers.GetById("Circular");

        var dmgGO = dmgCircular.Spawn(entity.transform.position);
        dmgGO.transform.position = entity.transform.position;

        DamagerAttackScript damagerScript = dmgGO.GetComponent<DamagerAttackScript>();

        Damager damager = GetComponent<Damager>();

        // The values come from the entity and this object's Damager, so the component must sit on
        // an object that also has a Damager.
        AttackValues damageValues = CombatRules.ComputeAttackValues(entity, damager, null);


        // Properties are set before Configure, using this object's damager data, the computed
        // values and a default move instance.
        damagerScript.SetProperties(
            damager.DamagerData,
            damageValues,
            default(CombatMoveInstanceData),
            1);

        damagerScript.Configure(this.entity, new CombatMoveData(), Vector2.zero, TargetLayer, null);
    }
}
