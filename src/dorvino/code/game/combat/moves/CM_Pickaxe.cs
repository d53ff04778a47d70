/*
 * Runs a held pickaxe attack that pins one non-boss target, hits it a set number of times and ends
 * with a finisher, with perks turned on by tags on the wielder. OnCombatMoveStart caches the
 * wielder's components, the button that began the move and the equipped tool's ore enhancement.
 * Animation events then drive the sequence. The start animation checks input and target, freezes
 * the target and suspends stamina regeneration; loop peaks count and deal hits; after
 * NumberOfHits, the finisher peak deals the last hit. OnUpdate ends the move when the button is
 * released or stamina runs out, and it polls kill events. OnCombatMoveEnd and OnCanceled release
 * the target and restore regeneration. Once set, isInEndAnimation stops OnUpdate and
 * OnEntityKilled from requesting the end animation again.
 */
using Rewired;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using static dorvino.code.game.Strings;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;
using dorvino.code.engine;
using dorvino.code.engine.systems;

namespace dorvino.code.game.combat.moves
{
    public class CM_Pickaxe : CombatMoveScript
    {
        const string UniqueName = "CM_Pickaxe";

        public float DamagePerHit = 10f;
        public float FinisherDamage = 20f;
        public int NumberOfHits = 3;
        public bool ShouldConsumeStaminaPerHit = true;
        public float StaminaCostPerHit = 5f;
        public float StaminaDrainRate = 1f;
        public float MiningRadius = 1f;
        [Header("Default Usage")]
        public LayerMask TargetSelectionMask;

        [Header("Shilding Feature")]
        public bool DamageDuringShielding;

        [Header("Mining Feature")]
        public LayerMask DiggingLayerMask;
        public string DiggingTargetTag;

        [Header("Selfish Perk")]
        [Range(0, 1)]
        public float GoldDropChance = 0.3f;
        public int GoldDropMin = 1;
        public int GoldDropMax = 5;

        [Header("Aggressive Perk")]
        public float ExtraFinisherDamage = 20f;

        [Header("Foolish Perk")]
        [Range(0, 1)]
        public float ChanceForSelfHarm = 0.3f;

        [Header("Iron Pickaxe")]
        public float DamageIncreaseForEachHit = 5f;

        [Header("Burning Ice Pickaxe")]
        public float DamageToMagicBonus = 5f;

        [Header("Silver Pickaxe")]
        public float DamageToUncleanBonus = 5f;

        [Header("Titanium Pickaxe")]
        [Range(0, 1)]
        public float CriticalChance = 0.05f;

        [Header("Bronze Pickaxe")]
        [Range(0, 1)]
        public float PerHitCostMultiplier = 0.5f;

        /// <summary>
        /// Holds the id of the button that began the move. If a different button is pressed later,
        /// the move ends when the start animation completes.
        /// </summary>
        private uint buttonId;
        private InputData inputData;

        private CombatMove CM;

        /// <summary>
        /// Set once the target is pinned; loop and finisher peaks deal damage only after this
        /// point.
        /// </summary>
        private bool isInLoopState = false;
        private CharacterStats charStats;
        private CharacterState charState;
        private int currentHitNo = 0;
        private bool isInEndAnimation = false;
        private DorvinoBusSystem.FrameEventCallback OnEntityKilled_cb;
        private PlayerStaminaController staminaController;
        /// <summary>
        /// Holds the target captured when the start animation completes. charStats, charState and
        /// rigidBody belong to this target, while the zaldezo fields belong to the wielder.
        /// </summary>
        private Transform CMTarget;
        private CharacterStats zaldezoCharStats;
        private CharacterState zaldezoCharState;
        private EnhancementDefinition oreEnhancement;
        private Rigidbody2D rigidBody;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();

            zaldezoCharStats = sourceEntity.GetComponent<CharacterStats>();
            zaldezoCharState = sourceEntity.GetComponent<CharacterState>();
            inputData = sourceEntity.GetComponent<InputData>();
            buttonId = inputData.LastButtonPressedId;

            staminaController = sourceEntity.GetComponent<PlayerStaminaController>();

            // The delegate is built once so the same instance is passed to the event system on
            // every update.
            OnEntityKilled_cb = new DorvinoBusSystem.FrameEventCallback(OnEntityKilled);

            Weapon equippedTool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            // Reads the equipped tool without a null check, so a tool must be equipped. The ore
            // enhancement supplies the stamina multiplier that DrainStamina uses.
            oreEnhancement = Globals.Content.Enhancements.GetById(equippedTool.Data.GetOreEnhancementId());
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            //--- Handle Starting Animation
            if (animationName == "pickaxe_attack_start" && eventName == "Complete")
            {
                if (sourceEntity.HasTag("deflect"))
                {
                    sourceEntity.RemoveTag("deflect");
                }

                // The move continues only if the secondary button is still held and no other
                // button has been pressed since the move began.
                if (!inputData.SecondaryIsPressed || inputData.LastButtonPressedId != buttonId)
                {
                    isInEndAnimation = true;
                    ChangeEntityAnimation("pickaxe_attack_end");
                    return;
                }

                if (state.CurrentTarget == null)
                {
                    ChangeEntityAnimation("pickaxe_attack_end");
                    return;
                }

                CMTarget = state.CurrentTarget;
                charStats = CMTarget.GetComponent<CharacterStats>();
                charState = CMTarget.GetComponent<CharacterState>();
                rigidBody = CMTarget.GetComponent<Rigidbody2D>();

                // Dead, boss-tagged or incomplete targets end the move instead of being pinned. A
                // target is incomplete when it lacks stats, state or a Rigidbody2D.
                if (charStats == null || charStats.Entity.IsDead || charStats.Entity.HasTag("boss") || charState == null || rigidBody == null)
                {
                    isInEndAnimation = true;
                    ChangeEntityAnimation("pickaxe_attack_end");
                    return;
                }

                if (staminaController)
                {
                    staminaController.DisableStaminaRegeneration();
                    // The stat mod on StaminaRecoveryRate is keyed by this move's EntityId string,
                    // which is the key OnCombatMoveEnd and OnCanceled remove. Both steps are
                    // skipped for wielders without a stamina controller.
                    zaldezoCharStats.AddStatMod(EntityId.ToString(), Stat.StaminaRecoveryRate, 0, 0);
                }

                // Pinning happens before the loop starts, so the target's active move is cancelled
                // and its movement and AI stop before the first hit.
                BlockTarget(true);
                ChangeEntityAnimation("pickaxe_attack_loop", true);
                isInLoopState = true;
            }

            // currentHitNo rises before damage is dealt, so the first loop hit is number 1 and
            // adds 1× to the increasing-damage perk.
            if (isInLoopState && animationName == "pickaxe_attack_loop" && eventName == "Peak")
            {
                currentHitNo++;

                if (sourceEntity.HasTag("pickaxe_disarm"))
                {
                    DetachableBehaviour detachable = charStats.GetComponent<DetachableBehaviour>();
                    // With the disarm perk, an enabled DetachableBehaviour or a detachable
                    // ParryBehaviour is disarmed in place of dealing damage. The same hit can
                    // disarm both, and damage is dealt only when neither applies.
                    bool canDamage = true;

                    if (detachable && detachable.enabled)
                    {
                        canDamage = false;
                        detachable.Disarm();
                    }

                    ParryBehaviour parry = charStats.GetComponent<ParryBehaviour>();
                    if (parry && parry.enabled && parry.IsDetachable)
                    {
                        canDamage = false;
                        parry.Disarm();
                    }

                    if (canDamage)
                    {
                        DealDamage();
                    }
                }
                else
                {
                    DealDamage();
                }
            }

            // isInLoopState is never cleared, so the finisher peak deals damage only if the move
            // reached the loop.
            if (isInLoopState && animationName == "pickaxe_attack_end_finisher" && eventName == "Peak")
            {
                DealDamage(true);
            }

            // This check does not look at isInLoopState. With NumberOfHits 3, peaks 1 to 3 deal
            // hits, and the loop completion after the third switches to the finisher.
            if (animationName == "pickaxe_attack_loop" && eventName == "Complete" && currentHitNo >= NumberOfHits)
            {
                isInEndAnimation = true;
                ChangeEntityAnimation("pickaxe_attack_end_finisher");
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // The wielder's stats are set in OnCombatMoveStart, so before that there is nothing to
            // check.
            if (zaldezoCharStats == null)
            {
                return;
            }

            //--- Stop the move if player no loner wants to use it or can no longer do it
            if (!inputData.SecondaryIsPressed || zaldezoCharStats.CurrentStamina <= 0)
            {
                // Releasing the button or reaching zero stamina requests the end animation only
                // once.
                if (!isInEndAnimation)
                {
                    isInEndAnimation = true;
                    ChangeEntityAnimation("pickaxe_attack_end");
                }
            }

            // Every update passes the cached callback to the event system for EntityKilled under
            // UniqueName; this is the path by which OnEntityKilled gets called.
            Globals.Instance.Events.ProcessPersistentEvents(
            DorvinoEvents.EntityKilled, UniqueName, OnEntityKilled_cb);
        }

        private void DrainStamina()
        {
            // The drain scales with elapsed game time and is applied as a negative recovery: rate
            // 1, multiplier 1.5 and 0.1 seconds remove 0.15 stamina.
            float cost = StaminaDrainRate * oreEnhancement.DamageMods.StaminaCostMultiplier;

            zaldezoCharStats.RecoverStamina(-cost * DorvinoTime.GetElapsedGameTime(sourceEntity));
        }

        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();
            // Undoes the start animation's setup by releasing the target and restoring the
            // wielder's stamina regeneration; OnCanceled does the same.
            BlockTarget(false);

            if (staminaController)
            {
                staminaController.EnableStaminaRegeneration();
                zaldezoCharStats.RemoveStatMod(EntityId.ToString());
            }
        }

        public override void OnCanceled()
        {
            base.OnCanceled();
            BlockTarget(false);

            if (staminaController)
            {
                staminaController.EnableStaminaRegeneration();
                zaldezoCharStats.RemoveStatMod(EntityId.ToString());
            }
        }

        /// <summary>
        /// Blocking cancels the target's active move, stops its movement and disables its
        /// pathfinder and behaviour tree. Unblocking re-enables only the pathfinder and the tree.
        /// Nothing happens when no target was captured or the target is dead.
        /// </summary>
        private void BlockTarget(bool block)
        {
            if (CMTarget == null)
            {
                return;
            }

            Entity targetEntity = CMTarget.GetComponent<Entity>();

            if (targetEntity.IsDead)
            {
                return;
            }

            CombatMoves combatMoves = CMTarget.GetComponent<CombatMoves>();
            MovementData movementData = CMTarget.GetComponent<MovementData>();
            PathfinderBehaviour pathFinderBehaviour = CMTarget.GetComponent<PathfinderBehaviour>();
            var behaviourTree = CMTarget.GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>();

            if (combatMoves)
            {
                if (block)
                {
                    combatMoves.ForceCancelActiveMove(true);
                }
            }

            if (pathFinderBehaviour)
            {
                pathFinderBehaviour.enabled = !block;
            }

            if (movementData)
            {
                if (block)
                {
                    movementData.StopMovement();
                }
            }
            if (behaviourTree)
            {
                behaviourTree.enabled = !block;
            }
        }

        private void OnEntityKilled(DorvinoEventArgs eventArgs)
        {
            EntityKilledEventArgs killedEventArgs = eventArgs as EntityKilledEventArgs;

            // When the pinned target dies, the move ends unless an end animation is already under
            // way.
            if (killedEventArgs.Entity != null && charStats != null && killedEventArgs.Entity == charStats.Entity && !isInEndAnimation)
            {
                isInEndAnimation = true;
                ChangeEntityAnimation("pickaxe_attack_end");
            }

            // Coins drop only when this wielder made the kill, carries the extra kopeks tag and
            // the GoldDropChance roll succeeds.
            if (killedEventArgs.Entity != null && charStats != null
                && killedEventArgs.Entity == charStats.Entity
                && killedEventArgs.Killer == sourceEntity
                && sourceEntity
                && sourceEntity.HasTag("pickaxe_extra_kopeks")
                && MathHelpers.Chance01(GoldDropChance))
            {
                // The integer Random.Range excludes its upper bound, so the defaults 1 and 5 drop
                // 1 to 4 coins.
                int randomCount = Random.Range(GoldDropMin, GoldDropMax);
                for (int i = 0; i < randomCount; i++)
                {
                    Globals.Instance.GameActions.SpawnItem("item_coin_pickup", charStats.transform.position, "drop");
                }
            }
        }

        private void UpdateTargetPosition()
        {
            if (rigidBody)
            {
                float distance = (CMTarget.position - sourceEntity.transform.position).magnitude;
                rigidBody.MovePosition(movementData.InputDirection * distance);
            }
        }

        private void DealDamage(bool isFinisherMove = false)
        {
            // The bonuses below still check the pinned target's tags, even when the self-harm roll
            // turns the hit onto the wielder.
            Entity victim = charStats.Entity;
            bool wasCritical = false;

            //apply self harm perk
            if (sourceEntity.HasTag("pickaxe_self_harm"))
            {
                if (MathHelpers.Chance01(ChanceForSelfHarm))
                {
                    victim = sourceEntity;
                }
            }

            //calculate damage for hit
            float damage = !isFinisherMove ? DamagePerHit : FinisherDamage;

            // Bonuses are added before the critical roll doubles the sum. A finisher of 20, plus
            // 20 extra finisher damage, plus three hits at 5 each gives 55, or 110 on a critical.
            damage += (sourceEntity.HasTag("pickaxe_extra_damage") && isFinisherMove) ? ExtraFinisherDamage : 0;
            damage += (sourceEntity.HasTag("pickaxe_increasing_damage")) ? currentHitNo * DamageIncreaseForEachHit : 0;
            damage += (sourceEntity.HasTag("pickaxe_extra_damage_unclean") && charStats && charStats.Entity.HasTag("unclean")) ? DamageToUncleanBonus : 0;
            damage += (sourceEntity.HasTag("pickaxe_extra_damage_magic") && charStats && charStats.Entity.HasTag("magical")) ? DamageToMagicBonus : 0;

            if (sourceEntity.HasTag("pickaxe_chance_critical"))
            {
                if (MathHelpers.Chance01(CriticalChance))
                {
                    damage *= 2;
                    wasCritical = true;
                }
            }

            CombatRules.DealPureDamage(sourceEntity, victim, damage, Vector2.zero, Vector2.zero, wasCritical, null, false, true, gameObject.name);

            if (ShouldConsumeStaminaPerHit)
            {
                //--- Drain the stamina always
                float cost = !sourceEntity.HasTag("pickaxe_lower_stamina_cost") ? StaminaCostPerHit : StaminaCostPerHit * PerHitCostMultiplier;
                // The lower-cost perk multiplies the per-hit cost, so a cost of 5 becomes 2.5 with
                // the default multiplier of 0.5.
                zaldezoCharStats.UseStamina(cost);
            }
        }
    }
}
