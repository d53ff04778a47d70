/*
 * Runs a hold-to-aim bear paw attack. At start it records the button that launched the move and
 * the ore enhancement of the equipped tool. At the IsTargetting event of bearclaw_start, if the
 * button is still held, it picks a target (falling back to the caster), loops the idle animation,
 * spawns a pushback indicator and enters targeting mode. OnUpdate turns the indicator within
 * MaxAngleOffset of the initial direction and ends aiming on release, timeout, another button, a
 * lost target or leaving range. At the Peak of bearclaw_end it pushes the locked target along the
 * last aim and applies on-hit buffs; otherwise it runs a durability check and spawns the normal
 * damager.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using dorvino.code.game.scriptableobjects.crafting;

namespace dorvino.code.game.combat.moves
{
    public class CM_BearClaw : CombatMoveScript
    {
        public float TargetingWindowDuration = 3f;
        public float LockedTargetPushDistance = 4f;
        public float LockedTargetPushExtraWeight = 5f;
        public float MaxAngleOffset = 45f;

        public LayerMask TargetSelectionMask;
        public GameObject PushbackIndicator;

        private InputData inputData;
        /// <summary>
        /// Id of the button that started the move. Pressing a different button while still holding
        /// ends the aim.
        /// </summary>
        private uint buttonId;

        private PlayerController playerController;
        private bool isInTargetingMode;
        private Entity targetEntity;
        private Collider2D targetCollider;

        private CharacterState targetState;
        private CombatMove CM;
        private Damager DMG;
        private CharacterStats Stats;
        private GameObject PushbackIndicatorInstance;
        private Transform[] allTargets;
        /// <summary>
        /// Seconds accumulated in targeting mode. Aiming ends once this reaches
        /// TargetingWindowDuration.
        /// </summary>
        private float timelapse;
        /// <summary>
        /// Aim direction with y already scaled for the isometric view. It becomes the push
        /// direction at impact.
        /// </summary>
        private Vector2 lastValidDirection;
        /// <summary>
        /// Centre of the aim cone, fixed when targeting begins.
        /// </summary>
        private Vector2 initialDirection;
        private float initialAngle;
        private EnhancementDefinition oreEnhancement;
        /// <summary>
        /// Once true, the IsTargetting event no longer enters targeting mode.
        /// </summary>
        private bool invalidateFocusedPushback;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();

            inputData = sourceEntity.GetComponent<InputData>();
            buttonId = inputData.LastButtonPressedId;

            playerController = sourceEntity.GetComponent<PlayerController>();
            CM = GetComponent<CombatMove>();
            DMG = GetComponent<Damager>();
            Stats = sourceEntity.GetComponent<CharacterStats>();

            var equippedTool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            // The move needs an equipped tool at start. The enhancement's pushback bonus is added
            // to the push distance at impact.
            oreEnhancement = Globals.Content.Enhancements.GetById(equippedTool.Data.GetOreEnhancementId());
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (animationName == "bearclaw_start" && eventName == "IsTargetting" && !invalidateFocusedPushback)
            {
                // If no throwable target is found, the caster itself becomes the target, which
                // later opens a full-circle aim instead of the limited cone.
                Transform preferedTarget = Globals.Instance.TargetSelection.GetThrowableTarget(sourceEntity, CM.Settings.SearchTargetRange, CM.Settings.MeleeAttack);

                if(!preferedTarget)
                {
                    preferedTarget = sourceEntity.transform;
                }

                if (preferedTarget)
                {
                    targetState = preferedTarget.GetComponent<CharacterState>();
                    // Targeting starts only if the chosen target allows FocusedPushback right now.
                    // Otherwise nothing is locked, and the impact takes the damager path.
                    if (targetState && targetState.HasAvailableState(LifecycleState.FocusedPushback))
                    {
                        StartLoop();

                        isInTargetingMode = true;

                        if (preferedTarget != state.CurrentTarget)
                        {
                            state.SetNewTarget(preferedTarget);
                        }

                        if(preferedTarget != sourceEntity.transform)
                        {
                            movementData.InputDirection = preferedTarget.position - sourceEntity.transform.position;
                            movementData.ComputeFacing(true);
                        }
                        else
                        {
                            movementData.InputDirection = movementData.Facing;
                        }           

                        targetEntity = preferedTarget.GetComponent<Entity>();
                        targetCollider = preferedTarget.GetComponent<Collider2D>();

                        // On keyboard the cone is centred on the line from caster to target,
                        // aiming follows the mouse, and the controller always enters targeting
                        // mode. On a gamepad the cone is centred on stick input or facing, and
                        // targeting mode is entered only when aiming at the caster itself.
                        if (DorvinoInput.GetCurrentDorvinoController(playerController) == dorvino.code.game.scriptableobjects.datatypes.SupportedController.Keyboard)
                        {
                            initialDirection = (targetEntity.transform.position - sourceEntity.transform.position).normalized;
                            playerController.GoToTargetingMode();
                        }
                        else
                        {
                            if(preferedTarget != sourceEntity.transform)
                            {
                                initialDirection = movementData.InputDirection == Vector2.zero ? movementData.Facing.normalized : movementData.InputDirection.normalized;
                            }
                            else
                            {
                                initialDirection = movementData.Facing;
                                playerController.GoToTargetingMode();
                            }
                        }
                        
                        lastValidDirection = initialDirection;

                        // The indicator is parented to the target. fullRange is true when the
                        // caster is its own target, and then the cone limit is skipped.
                        PushbackIndicatorInstance = PushbackIndicator.Spawn(preferedTarget.transform, Vector3.zero);
                        RotateDirectionIndicator(sourceEntity == targetEntity);
                    }
                }
            }
            else if(animationName == "bearclaw_start" && eventName == "Start")
            {
                // The deflect tag is held from the start of the wind-up until the move is canceled
                // or ends.
                EnableDeflect(true);
            }
            else if (animationName == "bearclaw_start" && eventName == "Complete")
            {
                ChangeEntityAnimation("bearclaw_end", false);
            }

            else if (animationName == "bearclaw_end" && eventName == "Peak")
            {
                // The target must still allow FocusedPushback at impact; otherwise the claw takes
                // the durability and SpawnDamager event path.
                if (targetEntity && targetState.HasAvailableState(LifecycleState.FocusedPushback))
                {
                    // Example: distance 4 plus an ore bonus of 1 pushes 5 units, and the weight is
                    // the caster's Weight stat plus 5 by default.
                    targetEntity.PostSelfEvent(DorvinoEvents.PushbackEvent, new PushbackEventArgs()
                    {
                        Distance = LockedTargetPushDistance + oreEnhancement.DamageMods.PushbackDistanceBonus,
                        PusherPosition = targetEntity.transform.position,
                        PusherWeight = Stats[Stat.Weight] + LockedTargetPushExtraWeight,
                        PushbackCurve = Globals.Instance.GameFeelTweakables.FocusedPushbackCurve,
                        PushDirection = lastValidDirection,
                        PushbackType = PushbackType.Focused
                    });
                    DorvinoGame.CurrentGame.Achievements.ThrowEnemy();
                    sourceEntity.PostSelfEvent(DorvinoEvents.ZaldezoBearPawFocusPushedOther);

                    var buffHolder = targetEntity.GetComponent<BuffHolder>();

                    // On-hit buffs are not applied to entities tagged "zaldezo".
                    if (buffHolder && !targetEntity.HasTag("zaldezo"))
                    {
                        // The on-hit buffs of this move's Damager are applied directly, because no
                        // damager is spawned on this path.
                        foreach (Buff buff in DMG.DamagerData.OnHitBuffs)
                        {
                            buffHolder.AddBuff(buff);
                        }
                    }
                }
                else
                {
                    // Taken when nothing was locked or the target lost FocusedPushback: the
                    // durability check runs first, then the event that spawns the normal damager.
                    AdjustWeaponDurability();
                    entity.PostSelfEvent(DorvinoEvents.SpawnDamager);
                }
            }
        }

        void StartLoop()
        {
            ChangeEntityAnimation("bearclaw_idle", true);
        }

        public override void OnUpdate()
        {
            // A release is latched every frame, even before the IsTargetting event, so a quick tap
            // never locks a target and goes straight to the plain claw at impact.
            bool isButtonStillPressed = inputData.SecondaryIsPressed;
            if (!isButtonStillPressed)
            {
                invalidateFocusedPushback = true;
            }
            if (isInTargetingMode)
            {
                // With the default 3 second window at 60 frames per second, aiming ends after
                // about 180 frames even while the button is held.
                timelapse += Time.deltaTime;
                if (timelapse >= TargetingWindowDuration)
                {
                    isInTargetingMode = false;
                    EndBearclawLoop();
                }
            }

            var equippedTool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            
            // Switching away from the bear paw tool mid-move cancels the move through
            // ZaldezoCombatMoves and skips the rest of the update.
            if (equippedTool == null || (equippedTool != null && equippedTool.Id != "tool_bearpaw"))
            {
                sourceEntity.GetComponent<ZaldezoCombatMoves>().ForceCancelActiveMove(true);
                return;
            }
            else if (!isButtonStillPressed && isInTargetingMode ||
                (isButtonStillPressed && inputData.LastButtonPressedId != buttonId) ||
                ((isButtonStillPressed && isInTargetingMode) && targetEntity == null) ||
                (isInTargetingMode && TargetOutOfRange()))
            {
                // Reached on release while aiming, on a different button held down, when the
                // target is destroyed, or when TargetOutOfRange is true. Each case ends aiming and
                // plays bearclaw_end.
                isInTargetingMode = false;
                EndBearclawLoop();
            }

            if (isInTargetingMode && targetEntity != null)
            {
                // On a gamepad the indicator turns only while the stick is deflected, so letting
                // go of the stick keeps the last aim. On keyboard it follows the mouse every
                // frame.
                if (movementData.InputDirection != Vector2.zero || (DorvinoInput.GetCurrentDorvinoController(playerController) == dorvino.code.game.scriptableobjects.datatypes.SupportedController.Keyboard))
                {
                    // Event Targeted is posted to the target each frame the aim is updated.
                    targetEntity.PostSelfEvent(DorvinoEvents.Targeted);
                    RotateDirectionIndicator(sourceEntity == targetEntity);
                }

            }
        }

        void EnableDeflect(bool enabled)
        {
            string deflectTag = "deflect";

            if (enabled)
            {
                sourceEntity.AddTag(deflectTag);
            }
            else
            {
                sourceEntity.RemoveTag(deflectTag);
            }
        }
        public override void OnDamagerPreConfig(GameObject damager)
        {
            base.OnDamagerPreConfig(damager);
        }

        public override void OnDamagerPostConfig(DamagerAttackScript damager)
        {
            base.OnDamagerPostConfig(damager);
        }

        public override void OnCanceled()
        {
            base.OnCanceled();
            // Mirrors EndBearclawLoop without starting bearclaw_end. Targeting mode on the player
            // controller is removed only when an indicator existed.
            isInTargetingMode = false;
            if (PushbackIndicatorInstance != null)
            {
                PushbackIndicatorInstance.Recycle();
                PushbackIndicatorInstance = null;
                playerController.RemoveTargetingMode();
            }

            EnableDeflect(false);
        }

        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();
            EnableDeflect(false);
        }
        void EndBearclawLoop()
        {
            isInTargetingMode = false;
            // Skipped if bearclaw_end is already playing, so repeated calls do not restart the
            // strike animation.
            if (state.CurrentAnimationName != "bearclaw_end")
            {
                if (PushbackIndicatorInstance != null)
                {
                    PushbackIndicatorInstance.Recycle();
                    PushbackIndicatorInstance = null;
                    playerController.RemoveTargetingMode();
                }

                sourceEntity.PostSelfEvent(DorvinoEvents.ZaldezoBearPawAimingDone);
                ChangeEntityAnimation("bearclaw_end", false);
            }
        }
        void RotateDirectionIndicator(bool fullRange)
        {
            float currentAngle;
            Vector2 currentDirection;

            if (DorvinoInput.GetCurrentDorvinoController(playerController) != dorvino.code.game.scriptableobjects.datatypes.SupportedController.Keyboard)
            {
                // Vector2.Angle is unsigned (0 to 180), so the cone test below measures only how
                // far the aim strays from initialDirection, not to which side.
                currentAngle = Vector2.Angle(movementData.InputDirection, initialDirection);
                currentDirection = movementData.InputDirection;
            }
            else
            {
                //PC
                Vector3 screenToWorldPoint = Globals.Instance.InGameCamera.ScreenToWorldPoint(Input.mousePosition);
                Vector2 mousedirection = screenToWorldPoint - sourceEntity.transform.position;
                currentAngle = Vector2.Angle(mousedirection, initialDirection);
                currentDirection = mousedirection;
            }

            // Outside the cone the aim snaps to the nearer edge. For example, with MaxAngleOffset
            // 45 and an aim 60 degrees counterclockwise of the initial direction, the aim is 15
            // degrees from the +45 edge and 105 degrees from the -45 edge, so it snaps to +45.
            if (Mathf.Abs(currentAngle) > MaxAngleOffset && !fullRange)
            {
                Vector2 topAngle = Quaternion.Euler(0, 0, MaxAngleOffset) * initialDirection;
                Vector2 baseAngle = Quaternion.Euler(0, 0, -MaxAngleOffset) * initialDirection;

                float tAngle = Vector2.Angle(currentDirection, topAngle);
                float bAngle = Vector2.Angle(currentDirection, baseAngle);

                currentDirection = tAngle < bAngle ? topAngle : baseAngle;
            }

            float angle = Mathf.Atan2(currentDirection.y, currentDirection.x) * Mathf.Rad2Deg;
            // The indicator's z rotation follows the atan2 angle of the aim, so an aim of (0,1)
            // gives 90 degrees.
            PushbackIndicatorInstance.transform.rotation = Quaternion.Euler(60, 0, angle);
            // The push direction's y is scaled by 0.7 to match the view perspective.
            // For example, (0,1) becomes (0,0.7).
            lastValidDirection = new Vector2(currentDirection.x, currentDirection.y * Constants.Isometric.IsometricVerticalRatio);

            Debug.DrawLine(targetEntity.transform.position, (Vector2)targetEntity.transform.position + lastValidDirection, Color.cyan);
        }

        bool TargetOutOfRange()
        {
            if (targetEntity != null)
            {
                // Out of range also covers the target's collider being disabled or its
                // FocusedPushback becoming unavailable. Distance is compared against the settings'
                // SearchTargetRange.
                return
                !targetCollider.enabled ||
                !targetState.HasAvailableState(LifecycleState.FocusedPushback) ||
                (Vector2.Distance(sourceEntity.transform.position, targetEntity.transform.position) > settings.SearchTargetRange);
            }
            // Having no target counts as in range. The null-target case is checked separately in
            // OnUpdate.
            return false;
        }

        /// <summary>
        /// Checks up to 10 enemies overlapping the damager circle. Event ZaldezoBearPawPushedOther is posted once if any
        /// of them is alive and can be pushed back.
        /// </summary>
        void AdjustWeaponDurability()
        {
            var damager = GetComponent<Damager>();
            RaycastHit2D[] hits = new RaycastHit2D[10];
            Physics2D.CircleCastNonAlloc(sourceEntity.transform.position, damager.DamagerData.CircleRadius, Vector2.zero, hits, Mathf.Infinity, 1 << LayerMask.NameToLayer("Enemy"));
            // With a zero direction, the cast acts as an overlap at the caster. Unused slots of
            // the ten-element array keep a null transform and are skipped.
            foreach (var hit in hits)
            {
                if (hit.transform != null)
                {
                    var state = hit.transform.GetComponent<CharacterState>();

                    if (state == null || state.Entity.IsDead || !state.HasAvailableState(LifecycleState.PushedBack))
                    {
                        continue;
                    }

                    sourceEntity.PostSelfEvent(DorvinoEvents.ZaldezoBearPawPushedOther);
                    break;
                }
            }
        }
    }
}
