/*
 * Spawns the "Circular" damager at the entity's position SpawnDMGDelay seconds after an animation
 * event with the configured name fires during one of the listed animations. The damager takes its
 * data from this object's Damager component and attack values that CombatRules computes for the
 * entity, and it is aimed at TargetLayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using Spine.Unity;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.game.combat;
using dorvino.code.game;
using dorvino.code.game.components;

public class SpawnDamagerOnEventBehaviour : DorvinoBehaviour
{
    public LayerMask TargetLayer;
    [SpineAnimation] public List<string> Animations;
    [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
    public string AnimationEvent;
    public float SpawnDMGDelay = .1f;
    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        base.OnSelfEvent(eventId, eventArgs);
        if(eventId == DorvinoEvents.AnimationEvent)
        {
            AnimationEventArgs args = eventArgs as AnimationEventArgs;
            // Both the animation name and the event name must match, and each match starts its own
            // delayed spawn.
            if (Animations.Contains(args.AnimationName) && args.AnimationEvent == AnimationEvent)
            {
                StartCoroutine(SpawnDamager());
            }
        }
    }

    IEnumerator SpawnDamager()
    {

        yield return new WaitForSeconds(SpawnDMGDelay);
        DamagerID dmgCircular = Globals.Content.Damagers.GetById("Circular");
        DamagerID dmgGO = dmgCircular.Spawn(this.entity.transform.position);
        dmgGO.transform.position = entity.transform.position;
        DamagerAttackScript damagerScript = dmgGO.GetComponent<DamagerAttackScript>();
        Damager damager = GetComponent<Damager>();
        // Attack values are computed after the delay, so they reflect the entity's stats when the
        // damager appears, not when the event fired.
        AttackValues damageValues = CombatRules.ComputeAttackValues(entity, damager);
        damagerScript.SetProperties(damager.DamagerData, damageValues, new CombatMoveInstanceData(), 1f);
        damagerScript.Configure(entity, new CombatMoveData(), Vector2.zero, TargetLayer);
    }
}
