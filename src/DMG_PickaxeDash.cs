/*
 * A dash hit area on a circle around its transform. Each update sizes the radius from the
 * configured style and advances elapsed game time. Each physics step overlaps that circle against
 * the target mask and applies pickaxe perk effects before the regular hit. Perks are switched on
 * by tags on the source entity, and their amounts come from the CM_PickaxeThrow component on the
 * source's active combat move. The damager finishes when it hits a shield, when growth ends with
 * destroyAfterGrowth set, or when a nonzero lifetime runs out.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

public class DMG_PickaxeDash : DamagerAttackScript
{
    protected CircularDamagerStyle circleGrowStyle;

    protected float circleRadius;
    protected float circleGrowDuration;
    protected bool destroyAfterGrowth;
    protected float circleLifetime;
    protected bool destroyAfterLifetime;

    protected AnimationCurve RadiusScaleVariation;
    protected bool adjustTickVariation;
    protected AnimationCurve damagerTickVariation;

    /// <summary>
    /// Only OnUpdate writes this, and CheckCollisions reads it in FixedUpdate, so until the first
    /// update the overlap circle has the zero radius set in Initialize.
    /// </summary>
    protected float currentRadius;

    /// <summary>
    /// Fixed buffer of ten for the non-allocating overlap; any colliders beyond ten in one step are
    /// not reported.
    /// </summary>
    protected Collider2D[] hits;
    protected float elapsedTime;
    /// <summary>
    /// Aggressive-perk damage that grows on every hit and persists on this instance across hits and
    /// physics steps.
    /// </summary>
    private float currentExtraDamage;
    private ZaldezoCombatMoves zaldezoCombatMoves;
    private CM_PickaxeThrow cm;

    public override void Initialize()
    {
        base.Initialize();

        hits = new Collider2D[10];
        currentRadius = 0;
        elapsedTime = 0;
    }

    public override void SetProperties(DamagerData data, AttackValues damageValues,
        CombatMoveInstanceData instanceData, float entityNrAttacks)
    {
        base.SetProperties(data, damageValues, instanceData, entityNrAttacks);

        this.circleGrowStyle = data.CircleGrowStyle;
        // The range multiplier scales the final radius, e.g. radius 2 with multiplier 1.5 gives 3.
        this.circleRadius = data.CircleRadius * damageValues.RangeMultiplier;
        this.circleGrowDuration = data.CircleGrowDuration;
        this.destroyAfterGrowth = data.DestroyAfterGrowth;
        this.RadiusScaleVariation = data.RadiusScaleVariation;
        this.adjustTickVariation = data.AdjustTickVariation;
        this.damagerTickVariation = data.DamagerTickVariation;
        this.circleLifetime = data.CircleLifetime;
        this.destroyAfterLifetime = data.DestroyAfterLifetime;
    }

    /// <summary>
    /// Collisions run on the physics step rather than in OnUpdate, using whatever radius the last
    /// update set.
    /// </summary>
    private void FixedUpdate()
    {
        CheckCollisions();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // The radius is taken from elapsedTime before this update's time is added, so it trails
        // the clock by one update.
        switch (circleGrowStyle)
        {
            case CircularDamagerStyle.FixedRadius:
                currentRadius = circleRadius;
                break;
            case CircularDamagerStyle.GrowToRadius:
                // Linear growth capped at the full radius: radius 2 over 0.5 s gives 1 at 0.25 s
                // and stays 2 from 0.5 s on.
                currentRadius = Math.Min(circleRadius * (elapsedTime / circleGrowDuration), circleRadius);
                break;
            case CircularDamagerStyle.DynamicRadius:
                // The curve is sampled on time normalized by the grow duration and is not clamped,
                // so it can shrink or exceed the base radius, and it is read past 1 once that
                // duration has passed.
                currentRadius = circleRadius * RadiusScaleVariation.Evaluate(elapsedTime / circleGrowDuration);
                break;
            default:
                break;
        }

        elapsedTime += DorvinoTime.GetElapsedGameTime(AttackData.SourceEntity);

        if (adjustTickVariation)
        {
            // The tick curve scales the base forget time before it is passed on, e.g. a curve
            // value of 0.5 halves it.
            var normalizedTickVariation = damagerTickVariation.Evaluate(elapsedTime / circleGrowDuration);
            UpdateTimeToForget(CollisionListTimeToForget * normalizedTickVariation);
        }

        // With destroyAfterGrowth set, the grow duration is the whole life of the damager.
        if (elapsedTime > circleGrowDuration && destroyAfterGrowth)
        {
            OnFinished(true);
        }

        // Otherwise a circleLifetime of zero means this method never finishes the damager, and any
        // other value ends it once elapsed time passes it.
        if (!destroyAfterGrowth && circleLifetime != 0 && elapsedTime > circleLifetime)
        {
            OnFinished(true);
        }
    }

    /// <summary>
    /// A shield ends the dash: the source is told it hit something, with zero damage and
    /// IsShieldImpact set, and then the damager finishes.
    /// </summary>
    protected override void OnHitShield(Entity owner)
    {
        base.OnHitShield(owner);

        if (AttackData != null && AttackData.SourceEntity != null)
            AttackData.SourceEntity.PostSelfEvent(DorvinoEvents.HasHitOther, new HitResultsEventArgs()
            {
                Attacker = AttackData.SourceEntity,
                Defender = owner,
                DamageTaken = 0,
                IsShieldImpact = true,
                SourceWeapon = damageValues.SourceWeapon
            });

        OnFinished(true);
    }

    protected virtual void CheckCollisions()
    {
        var numberHits = Physics2D.OverlapCircleNonAlloc(transform.position,
            currentRadius, hits, AttackData.TargetMask);

        if (numberHits <= 0)
            return;

        // Cached on first hit; the source entity is assumed to have ZaldezoCombatMoves.
        if (zaldezoCombatMoves == null)
        {
            zaldezoCombatMoves = AttackData.SourceEntity.GetComponent<ZaldezoCombatMoves>();
        }

        // Without an active combat move no perk values can be read, so the whole step is skipped,
        // including the regular hit.
        if (zaldezoCombatMoves.ActiveCombatMove == null)
            return;

        // The throw component is cached from the first active move found and is not looked up
        // again, even if the active move changes.
        if (cm == null)
        {
            cm = zaldezoCombatMoves.ActiveCombatMove.GetComponent<CM_PickaxeThrow>();
        }

        // Perk tags are read from the source on every step that has at least one overlap, so a tag
        // change takes effect on the next step.
        var detachableMinion = AttackData.SourceEntity.HasTag("pickaxe_disarm");
        var selfHarmMinion = AttackData.SourceEntity.HasTag("pickaxe_self_harm");
        var extraDamageMinion = AttackData.SourceEntity.HasTag("pickaxe_extra_damage");
        var extraDamageUncleanMinion = AttackData.SourceEntity.HasTag("pickaxe_extra_damage_unclean");
        var extraDamageMagicMinion = AttackData.SourceEntity.HasTag("pickaxe_extra_damage_magic");

        // Iterates only the slots filled by this check;
        // IsValidColliderHit filters them.
        for (var i = 0; i < numberHits; i++)
        {
            var hit = hits[i];
            if (IsValidColliderHit(hit, out var entity))
            {
                GetPointOfContactAndDirection(entity, out var bounceLocation, out var bounceDirection, AttackData.TargetMask);

                // A disarm replaces the hit: a detachable target is disarmed and skipped, while
                // disarming a detachable parry returns from the method, so colliders later in the
                // buffer are not handled this step.
                if (detachableMinion)
                {
                    var detachableBehaviour = entity.GetComponent<DetachableBehaviour>();
                    if (detachableBehaviour && detachableBehaviour.enabled)
                    {
                        detachableBehaviour.Disarm();
                        continue;
                    }

                    var parryBehaviour = entity.GetComponent<ParryBehaviour>();
                    if (parryBehaviour && parryBehaviour.enabled && parryBehaviour.IsDetachable)
                    {
                        parryBehaviour.Disarm();
                        return;
                    }
                }

                if (selfHarmMinion)
                {
                    // The target takes EnemyExtraDamage as pure damage, then a ChanceForSelfHarm
                    // roll may deal SelfHarmDamage to the source itself.
                    CombatRules.DealPureDamage(AttackData.SourceEntity, entity, cm.EnemyExtraDamage, debugInfo: name);

                    if (MathHelpers.Chance01(cm.ChanceForSelfHarm))
                        CombatRules.DealPureDamage(AttackData.SourceEntity, AttackData.SourceEntity, cm.SelfHarmDamage,
                            debugInfo: "Foolish Pickaxe Perk");
                }

                if (extraDamageMinion)
                {
                    // Each hit adds AggressiveExtraDamage before dealing the total, e.g. with 5
                    // the successive hits deal 5, 10, then 15 extra.
                    currentExtraDamage += cm.AggressiveExtraDamage;
                    CombatRules.DealPureDamage(AttackData.SourceEntity, entity, currentExtraDamage, debugInfo: "Agressive Pickaxe Perk");
                }

                if (extraDamageUncleanMinion)
                {
                    // The unclean and magic bonuses apply only when the target carries the
                    // matching tag, and they stack with each other and with the aggressive bonus.
                    if (entity.HasTag("unclean"))
                        CombatRules.DealPureDamage(AttackData.SourceEntity, entity, cm.DamageToUncleanBonus, debugInfo: "Pickaxe Damage Unclean");
                }

                if (extraDamageMagicMinion)
                {
                    if (entity.HasTag("magical"))
                        CombatRules.DealPureDamage(AttackData.SourceEntity, entity, cm.DamageToMagicBonus, debugInfo: "Pickaxe Damage Magic");
                }

                // The regular hit follows any perk damage and receives the first out value from
                // GetPointOfContactAndDirection.
                OnHit(entity, bounceLocation);
            }
        }
    }
}
