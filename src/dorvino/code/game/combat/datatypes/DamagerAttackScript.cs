/*
 * Abstract base for spawned damager objects, which turn a combat move's attack into hits on
 * entities. GetReferences creates the collision memory and the effect list. SetProperties then
 * copies per-damager settings from DamagerData and keeps the AttackValues reference, and Configure
 * fills AttackData and caches the source's CharacterStats. Each update ages the hit memory,
 * optionally follows the source and re-aims the damager. Subclasses detect contacts, filter them
 * through IsValidColliderHit and call OnHit, which builds, applies and discards the effects.
 * OnFinished posts a Miss result if nothing was hit and recycles the object.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.damagereffects;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.components;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.enums;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;




namespace dorvino.code.game.combat.datatypes
{
    [RequireComponent(typeof(AttackData))]
    public abstract class DamagerAttackScript : DorvinoBehaviour
    {
        [HideInInspector]
        public AttackData AttackData;
        protected bool MoveWithSource;
        protected Vector2 Offset;
        /// <summary>
        /// Default forget time. SetProperties replaces it with the DamagerData value and passes it
        /// on to the hit memory.
        /// </summary>
        protected float CollisionListTimeToForget = 1.0f;
        protected bool RotateTowardsAttackData = true;
        protected float nrDamagersOnHit;

        protected bool FilterHitWithTags;
        protected TagList FilterTagList;

        protected AttackValues damageValues;
        /// <summary>
        /// Effects to apply on the next hit; OnHit rebuilds this list and clears it on every hit.
        /// </summary>
        protected List<DamagerEffect> damagerEffects;
        /// <summary>
        /// The subset of damagerEffects that this script created with CreateInstance. These are
        /// destroyed after each hit, whereas entries taken from AttackValues.DamagerEffects are
        /// only removed from the list.
        /// </summary>
        protected List<DamagerEffect> instancedDamagerEffects = new List<DamagerEffect>();

        /// <summary>
        /// Set on the first accepted hit, so the Hit result is posted only once and OnFinished
        /// knows whether to post Miss.
        /// </summary>
        protected bool hitSomething = false;
        protected CollisionHitMemory collisionHitMemory;
        protected string OnHitSoundID;
        protected CombatMoveInstanceData instanceData;

        protected List<Buff> OnHitBuffs;
        protected CharacterStats charStats;

        public CollisionHitMemory CollisionHitMemory
        {
            get
            {
                return collisionHitMemory;
            }
        }

        /// <summary>
        /// Requires GetReferences to have run first, because it configures collisionHitMemory.
        /// damageValues is stored by reference, so later changes such as AddToCriticalChanceValue
        /// alter the same object the caller passed in.
        /// </summary>
        public virtual void SetProperties(DamagerData data, AttackValues damageValues, CombatMoveInstanceData instanceData, float nrDamagersOnHit)
        {
            this.instanceData = instanceData;
            this.damageValues = damageValues;
            MoveWithSource = data.MoveWithSource;
            RotateTowardsAttackData = data.RotateTowardsAttackData;
            CollisionListTimeToForget = data.CollisionListTimeToForget;
            this.Offset = data.Offset;
            this.OnHitSoundID = data.OnHitSoundID;
            this.nrDamagersOnHit = nrDamagersOnHit;
            this.OnHitBuffs = data.OnHitBuffs;
            this.FilterHitWithTags = data.FilterHitWithTags;
            this.FilterTagList = data.FilterTagList;
            this.collisionHitMemory.SetProperties(CollisionListTimeToForget, 1f);
        }

        public void ClearCollisionMemory()
        {
            collisionHitMemory.Clear();
        }

        /// <summary>
        /// Changes the memory's forget time directly; a later SetProperties call sets it back to
        /// the DamagerData value.
        /// </summary>
        public void UpdateTimeToForget(float timeToForget)
        {
            this.collisionHitMemory.TimeToForget = timeToForget;
        }

        public override void GetReferences()
        {
            this.AttackData = GetComponent<AttackData>();
            this.damagerEffects = new List<DamagerEffect>();
            this.collisionHitMemory = new CollisionHitMemory();
        }


		/// <summary>
		/// Ages the hit memory by the source entity's elapsed game time, then keeps the damager's
		/// position and rotation in step with the source and the attack direction.
		/// </summary>
		public override void OnUpdate()
        {
            collisionHitMemory.Update(DorvinoTime.GetElapsedGameTime(AttackData.SourceEntity));
            if(MoveWithSource && AttackData.SourceEntity != null)
            {
                // The x offset is mirrored to match the source's facing. For example, Offset (1,
                // 0.5) with a localScale.x of -2 gives (-1, 0.5).
                Vector3 offset = Offset;
                offset.x = offset.x * Mathf.Sign(AttackData.SourceEntity.transform.localScale.x);
                transform.position = AttackData.SourceEntity.transform.position+offset;
            }
            TryRotateTowardsAttackData();
        }

        /// <summary>
        /// Posts Miss when no hit landed, and recycles the object only when destroy is true.
        /// </summary>
        protected virtual void OnFinished(bool destroy = true)
        {
            if (!hitSomething)
            {
                PostDamagerEvent(AttackResult.Miss);
            }

            if (destroy && gameObject != null)
            {
                gameObject.Recycle();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Passing false still reports a miss for an object that is being destroyed, without
            // recycling it.
            OnFinished(false);
        }

        /// <summary>
        /// Clears per-use state, so a new run starts with no hit recorded and no targets
        /// remembered.
        /// </summary>
        public override void Initialize()
        {
            hitSomething = false;
            collisionHitMemory.Clear();
        }

        protected void AddOnHitEffects()
        {

            // A new instance is made on each hit and merges every OnHitEffects entry from the
            // attack into one effect. It is listed as instanced, so OnHit destroys it afterwards.
            DamagerOnHitEffects onHitEffects = ScriptableObject.CreateInstance<DamagerOnHitEffects>();

            foreach (OnHitEffects hitEffects in damageValues.OnHitEffects)
            {
                onHitEffects.OnHitEffects.Combine(hitEffects);
            }

            this.damagerEffects.Add(onHitEffects);
            this.instancedDamagerEffects.Add(onHitEffects);
        }

        protected void AddOnHitBuffs(Entity hitEntity)
        {
            // Entities with no CharacterState, or that are dodging, receive no buffs. Otherwise
            // every buff in OnHitBuffs goes to the entity's BuffHolder, if it has one.
            CharacterState charState = hitEntity.GetComponent<CharacterState>();
            if (charState == null || charState.HasActiveState(LifecycleState.Dodging))
                return;

            BuffHolder buffHolder = hitEntity.GetComponent<BuffHolder>();
            if (buffHolder)
            {
                foreach (Buff buff in OnHitBuffs)
                {
                    buffHolder.AddBuff(buff);
                }
            }
        }

        protected void AddDamagerEffects()
        {
            // The attack's shared effects are always added, while damage, stun and pushback
            // effects are created only when their value is positive. For example, ComputedDamage
            // 0, StunDuration 1.5 and PushbackDistance 2 give the shared effects plus a stun
            // effect and a pushback effect, but no damage effect.
            damagerEffects.AddRange(damageValues.DamagerEffects);

            if (damageValues.ComputedDamage > 0f)
            {
                DamagerDealDamage damageEffect = ScriptableObject.CreateInstance<DamagerDealDamage>();
                this.damagerEffects.Add(damageEffect);
                this.instancedDamagerEffects.Add(damageEffect);
            }

            if (damageValues.StunDuration > 0)
            {
                DamagerStun stunEffect = ScriptableObject.CreateInstance<DamagerStun>();
                this.damagerEffects.Add(stunEffect);
                this.instancedDamagerEffects.Add(stunEffect);
            }

            if (damageValues.PushbackDistance > 0)
            {
                DamagerPushback pushbackEffect = ScriptableObject.CreateInstance<DamagerPushback>();
                this.damagerEffects.Add(pushbackEffect);
                this.instancedDamagerEffects.Add(pushbackEffect);
            }
        }

        /// <summary>
        /// AttackData is configured first because the rotation step and any subclass
        /// OnAttackConfigured read its direction and source.
        /// </summary>
        public virtual void Configure(Entity source, CombatMoveData combatMoveSettings, Vector2 direction, LayerMask targetMask, Transform moveTarget = null)
        {
            AttackData.Configure(source, combatMoveSettings, direction, targetMask, moveTarget);

            charStats = source != null ? source.GetComponent<CharacterStats>() : null;
            TryRotateTowardsAttackData();
            OnAttackConfigured();
        }

        protected virtual void OnAttackConfigured() { }

        protected void TryRotateTowardsAttackData()
        {
            if (RotateTowardsAttackData)
            {
                // Computes the angle of the attack direction in degrees; direction (0, 1) gives
                // 90. The rotation is reset to identity first, so the result is absolute rather
                // than added to the previous rotation.
                float angle = Mathf.Atan2(this.AttackData.Direction.y, this.AttackData.Direction.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.identity;
                transform.Rotate(transform.forward, angle);
            }
        }

        protected virtual void ApplyLuckFactor(float luckFactor)
        {
        }

        protected bool IsValidColliderHit(RaycastHit2D hit, out Entity other)
        {
            return IsValidColliderHit(hit.collider, out other);
        }

        /// <summary>
        /// Decides whether a contact becomes a hit. The checks run in this order, and the first one
        /// that matches decides the result: self, dead zaldezo source, non-entity, already
        /// remembered, hammer deflection, hit-chance roll, exploding source, ghost, ranged dodge,
        /// deflect, shield, tag filter. A target is remembered after a failed roll, a deflect, a
        /// shield block or an accepted hit, and is then rejected until the memory forgets it.
        /// </summary>
        protected virtual bool IsValidColliderHit(Collider2D hit, out Entity other)
        {
            other = null;
            if (hit == null)
                return false;

            if (AttackData.SourceEntity &&
                AttackData.SourceEntity.transform == hit.transform)
                return false;

            // A dead source tagged "zaldezo" no longer hits anything.
            if (AttackData.SourceEntity && AttackData.SourceEntity.IsDead && AttackData.SourceEntity.HasTag("zaldezo"))
                return false;

            other = hit.gameObject.GetComponent<Entity>();
            if (other == null)
                return false;

            // Remembered targets are rejected here, before any roll or deflection logic can run on
            // them again.
            if (collisionHitMemory.IsRemembered(other))
                return false;

            // hammer deflections
            if (AttackData.CombatMoveSettings.MeleeAttack &&
                AttackData.SourceEntity &&
                AttackData.SourceEntity.HasTag("hammer_deflection") &&
                other.HasTag("projectile"))
            {
                // A melee attack from a source tagged hammer_deflection sends a projectile back to
                // its owner. It rejects the hit without remembering the projectile.
                ThrowProjectileBackToOwner(other);
                return false;
            }

            // A failed hit-chance roll still remembers the target so the miss is not rerolled
            // every frame, and posts event ZaldezoAttackMiss.
            if(charStats != null && !dorvino.code.game.utils.MathHelpers.Chance01(charStats[Stat.HitChance]))
            {
                collisionHitMemory.Remember(other);
                dorvino.code.game.utils.Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ZaldezoAttackMiss);
                return false;
            }

            // An exploding source accepts any entity that got past the roll and skips the ghost,
            // dodge, shield and tag checks. Because it returns before Remember, the same target
            // can be accepted again on later contacts.
            if (AttackData.SourceEntity && AttackData.SourceEntity.HasTag("exploding"))
            {
                return true;
            }

            // Ghost targets cannot be hit while their hurtbox is disabled, unless this damager's
            // own entity is tagged throwback.
            if (other.HasTag("ghost") && !entity.HasTag("throwback"))
            {
                var otherStats = other.GetComponent<CharacterStats>();
                if (otherStats.IsHurtboxDisabled)
                {
                    return false;
                }
            }

            // A dodge_ranged target that is not stunned, staggered or blinded evades non-melee
            // primary-weapon attacks by starting its Dodge move, unless that move is already
            // active. The hit is rejected and the target is not remembered, so later contacts are
            // checked again.
            if (other.HasTag("dodge_ranged") && AttackData.CombatMoveSettings.WeaponType == WeaponType.Primary 
                && !AttackData.CombatMoveSettings.MeleeAttack && !entity.HasTag("throwback")
                && !other.IsStunnedOrStaggered && !other.IsBlinded)
            {
                CombatMoves otherCombatMoves = other.GetComponent<CombatMoves>();
                var blackboard = other.GetComponent<NodeCanvas.Framework.Blackboard>();
                // The dodge aims at whatever layer the target's blackboard holds under the key
                // target_layer.
                LayerMask targetMask = blackboard.GetValue<LayerMask>("target_layer");

                if (!otherCombatMoves.HasActiveMove("Dodge"))
                {
                    otherCombatMoves.ExecuteCombatMove("Dodge", otherCombatMoves.DodgeAnimantion, targetMask, null, force: true);
                }

                return false;
            }

            // deflections
            if (other.HasTag("deflect") &&
                !IgnoresShield() &&
                !AttackData.CombatMoveSettings.MeleeAttack &&
                !other.IsStunnedOrStaggered &&
                !other.IsBlinded)
            {
                // Takes the vector from the defender to this damager and compares it with the
                // defender's facing. With facing (1, 0) and the damager straight ahead, the angle
                // is 0, which deflects whenever ShieldDeflectionAngles is above 0.
                Vector3 dirAttacked = (transform.position - other.transform.position);
                MovementData otherMovement = other.GetComponent<MovementData>();

                float angle = Vector2.Angle(dirAttacked.normalized, otherMovement.Facing.normalized);
                if (angle < this.AttackData.CombatMoveSettings.ShieldDeflectionAngles)
                {
                    OnHitShield(other);
                    collisionHitMemory.Remember(other);
                    return false;
                }
            }

            // shield deflections
            if (other.HasTag("shield") && 
                !IgnoresShield() &&
                !entity.HasTag("throwback") &&
                !other.IsStunnedOrStaggered &&
                !other.IsBlinded)
            {
                // Unlike the deflect check, this block also applies to melee attacks, but it is
                // skipped when this damager's entity is tagged throwback. The angle test is the
                // same.
                Vector3 dirAttacked = (transform.position - other.transform.position);
                MovementData otherMovement = other.GetComponent<MovementData>();

                float angle = Vector2.Angle(dirAttacked.normalized, otherMovement.Facing.normalized);
                if (angle < this.AttackData.CombatMoveSettings.ShieldDeflectionAngles)
                {
                    OnHitShield(other);
                    collisionHitMemory.Remember(other);
                    // Zaldezo's shield reacts to the hit but the attack still goes through the
                    // remaining checks and can land.
                    if (!other.HasTag("zaldezo"))
                        return false;
                }
            }

            // When filtering is on, the target must carry every tag in FilterTagList.
            if (FilterHitWithTags && !other.HasAllTags(FilterTagList))
                return false;

            // The target is remembered only once it is accepted here, so a later contact within
            // the forget time is rejected by the memory check.
            collisionHitMemory.Remember(other);
            return true;
        }

        protected virtual bool IgnoresShield()
        {
            return AttackData.CombatMoveSettings.IgnoreShield;
        }

        /// <summary>
        /// Every shield hit posts EnemyShieldHit on the shield owner. A zaldezo owner also triggers
        /// the IvansShieldWasHit event and an impact sound. Any other owner gets a zero-damage
        /// shield impact, posted as both EnemyShieldHit and EntityDamaged, with the point of
        /// contact from GetPointOfContactAndDirection.
        /// </summary>
        protected virtual void OnHitShield(Entity shieldOwner)
        {
            shieldOwner.PostSelfEvent(DorvinoEvents.EnemyShieldHit);

            if (shieldOwner.HasTag("zaldezo"))
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.IvansShieldWasHit, new IvansShieldWasHitEventArgs
                {
                    Attacker = AttackData.SourceEntity,
                    AttackData = AttackData
                });

                DorvinoAudioHelper.TryPlaySoundWithID("event:/zaldezo/weapons/shield_impact", shieldOwner.gameObject);
            }
            else
            {
                Vector2 dirAttacked;
                Vector2 pointOfContact;
                GetPointOfContactAndDirection(shieldOwner, out dirAttacked, out pointOfContact, AttackData.TargetMask);

                HitResultsEventArgs ev = new HitResultsEventArgs
                {
                    Attacker = AttackData.SourceEntity,
                    Defender = shieldOwner,
                    DamageTaken = 0,
                    PointOfContact = pointOfContact,
                    DirectionOfAttack = dirAttacked,
                    IsShieldImpact = true
                };
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.EnemyShieldHit, ev);
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.EntityDamaged, ev);
            }

            // Any positive attack weight pushes the shield owner back a fixed 0.25, and the weight
            // is passed along to the pushback handler.
            if (damageValues.AttackWeight > 0)
            {
                shieldOwner.PostSelfEvent(DorvinoEvents.PushbackEvent, new PushbackEventArgs
                {
                    Distance = 0.25f,
                    PusherPosition = transform.position,
                    PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackCurve,
                    PusherWeight = damageValues.AttackWeight
                });
            }
        }

        /// <summary>
        /// For each accepted hit, plays the hit sound, applies buffs and builds the effect list. It
        /// applies each effect unless the target is on the EnvironmentBox layer, then empties the
        /// list and destroys the effects created for this hit, so the next hit starts from an empty
        /// list.
        /// </summary>
        protected virtual void OnHit(Entity other, Vector2 direction)
        {
            if (other == null)
                return;

            DorvinoAudioHelper.TryPlaySoundWithID(OnHitSoundID, other.gameObject);

            AddOnHitBuffs(other);
            AddDamagerEffects();
            AddOnHitEffects();

            // Targets on EnvironmentBox still receive buffs and still count as a hit, but no
            // effects are applied to them.
            if (other.gameObject.layer != LayerMask.NameToLayer("EnvironmentBox"))
                foreach (DamagerEffect effect in damagerEffects)
                {
                    effect.Apply(other, AttackData, direction, damageValues, this);
                }

            damagerEffects.Clear();

			foreach (DamagerEffect effect in instancedDamagerEffects)
			{
				Destroy(effect);
			}

            instancedDamagerEffects.Clear();

            // Only the first hit posts a Hit result, and it includes the target's tags.
            if (!hitSomething)
            {
                hitSomething = true;
                PostDamagerEvent(AttackResult.Hit, other.Tags);
            }
        }

        /// <summary>
        /// No result is posted when the damager has no source entity.
        /// </summary>
        protected void PostDamagerEvent(AttackResult result, TagList targetTags = null)
        {
            Entity source = AttackData.SourceEntity;
            if (source == null)
                return;

            source.PostSelfEvent(DorvinoEvents.AttackResult, new AttackResultEventArgs
            {
                Result = result,
                OwnerName = AttackData.SourceEntity.EntityName,
                CombatMove = AttackData.CombatMoveSettings.Name,
                TargetTags = targetTags
            });
        }

        /// <summary>
        /// Also stores the contact point on AttackData, so code that runs afterwards sees the
        /// updated value.
        /// </summary>
        protected void GetPointOfContactAndDirection(Entity other, out Vector2 dir, out Vector2 pointOfContact, LayerMask layer = default(LayerMask))
        {
            var thisPos = this.transform.position;
            DorvinoPhysics.GetPointOfContact(thisPos, other, layer, out dir, out pointOfContact);
            AttackData.PointOfContact = pointOfContact;
        }

        protected void ThrowProjectileBackToOwner(Entity projectile)
        {
            Debug.Log(projectile);
			DMG_Projectile proj = projectile.GetComponent<DMG_Projectile>();
            proj.ThrowBackToOwner(AttackData.SourceEntity);
		}

        /// <summary>
        /// Works on the shared AttackValues, so later hits and anything else holding that object
        /// see the change. For example, 95 + 10 is stored as 100, and 5 - 10 is stored as 0.
        /// </summary>
        public void AddToCriticalChanceValue(float deltaCrit)
        {
            // make it clamp between 0 and 100.
            float plannedCritValue = damageValues.CriticalChance + deltaCrit;
            damageValues.CriticalChance = Mathf.Clamp(plannedCritValue, 0, 100);
        }
    }
}
