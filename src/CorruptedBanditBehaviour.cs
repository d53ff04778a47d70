/*
 * Gives a corrupted bandit enemy two reactions. Being hit leaves a puddle near it, at most once
 * per TimeBetweenPuddles of game time. Finishing its death animation sets off a growing circular
 * damage area. OnUpdate adds up game time that OnHit reads and resets, and OnSelfEvent sends the
 * Hit and animation events to those two paths.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

public class CorruptedBanditBehaviour : DorvinoBehaviour
{
    public float TimeBetweenPuddles = 2f;
    public GameObject OnHitPuddle;
    public LayerMask OnDeathLayerMask;
    public float OnDeathExplosionDamage = 10;
    public float OnDeathExplosiontRadius = 1;
    public AnimationCurve OnDeathExplosiontRadiusScale;
    public float CircleLifetime = 0.1f;
    public float CircleGrowDuration = 0.1f;

    /// <summary>
    /// Game time since the last puddle. It starts at zero, so hits during the first
    /// TimeBetweenPuddles of game time leave no puddle.
    /// </summary>
    float timelapse;

    public override void OnUpdate()
    {
        base.OnUpdate();

        timelapse += DorvinoTime.GetElapsedGameTime(entity);
    }

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        base.OnSelfEvent(eventId, eventArgs);

        if (eventId == DorvinoEvents.Hit)
        {
            OnHit(eventArgs);
        }

        if (eventId == DorvinoEvents.AnimationEvent)
        {
            AnimationEventArgs args = eventArgs as AnimationEventArgs;
            // Only the Complete event of the death animation starts the explosion; every other
            // animation event is ignored here.
            if (args.AnimationName == "death" && args.AnimationEvent == "Complete")
            {
                StartCoroutine(SpawnDamager());
            }
        }
    }

    void OnHit(DorvinoEventArgs eventArgs)
    {
        // Example: with TimeBetweenPuddles 2, hits at 0.5 and 1.5 seconds of counted time spawn
        // nothing. A hit at 2.3 spawns a puddle at a random point within one unit of the bandit
        // and restarts the count at zero.
        if (timelapse >= TimeBetweenPuddles)
        {
            timelapse = 0;
            OnHitPuddle.Spawn(transform.position + (Vector3)UnityEngine.Random.insideUnitCircle);
        }
    }

    private IEnumerator SpawnDamager()
    {
        // WaitForSeconds counts scaled time, so this delay stretches when the game's time scale
        // slows.
        yield return new WaitForSeconds(0.1f);
        DamagerID dmgCircular = Globals.Content.Damagers.GetById("Circular");
        DamagerID dmgGO = dmgCircular.Spawn(entity.transform.position);
        dmgGO.transform.position = entity.transform.position;
        var damagerScript = dmgGO.GetComponent<DamagerAttackScript>();
        // The bandit's own Damager supplies the base attack values and the DamagerData edited
        // below, so those edits stay on this component.
        var damager = GetComponent<Damager>();
        var damageValues = CombatRules.ComputeAttackValues(entity, damager);
        damageValues.ComputedDamage = OnDeathExplosionDamage;
        damager.DamagerData.CircleGrowStyle = CircularDamagerStyle.GrowToRadius;
        damager.DamagerData.RadiusScaleVariation = OnDeathExplosiontRadiusScale;
        damager.DamagerData.CircleRadius = OnDeathExplosiontRadius;
        damager.DamagerData.CircleLifetime = CircleLifetime;
        damager.DamagerData.CircleGrowDuration = CircleGrowDuration;
        damager.DamagerData.DestroyAfterGrowth = true;
        // SetProperties hands the circle its shape data and damage, then Configure gives it an
        // owner and OnDeathLayerMask, which decides what it can hit.
        damagerScript.SetProperties(damager.DamagerData, damageValues, new CombatMoveInstanceData(), 1f);
        damagerScript.Configure(entity, new CombatMoveData(), Vector2.zero, OnDeathLayerMask);
    }
}
