/*
 * Runs a player pickaxe move in two phases: aiming, then a dash. When the bearclaw_start animation
 * completes, gameplay time slows and a direction indicator follows the stick or mouse, while
 * enemies in a cone in front are flagged as targeted. Releasing the secondary button, pressing a
 * different one, or running out the targeting window ends aiming once. That end step probes ahead
 * for a landing point clear of EnvironmentMask, turns the player's colliders into triggers, and
 * then OnUpdate moves the player along that line each frame. Cancel and end both restore time
 * scale, colliders and the indicator, and kills during the move can drop coins.
 */
using System;
using Rewired;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;
using Damager = dorvino.code.game.combat.datatypes.Damager;

namespace dorvino.code.game.combat.moves
{
    public class CM_PickaxeThrow : CombatMoveScript
    {
        /// <summary>
        /// Key under which OnUpdate processes persistent EntityKilled events for this move.
        /// </summary>
        private const string UniqueName = "CM_PickaxeThrow";

        /// <summary>
        /// Layers that block a landing point; SetTargetPosition tests circles of radius 0.4 against
        /// them.
        /// </summary>
        public LayerMask EnvironmentMask;
        
        public GameObject DirectionIndicator;

        [Header("Talk To Mira before editing")]
        public float DashInAirTime = 0.7f;

        [Header("Editable Dash")]
        public float DashDistance = 5f;
        public float DashSpeedMultiplier = 1.0f;
        /// <summary>
        /// Seconds of aiming before EndLoop fires on its own.
        /// </summary>
        public float TargetingWindowDuration = 3.0f;
        /// <summary>
        /// Gameplay time scale while aiming, unless the source has the pickaxe_time_dilation tag,
        /// in which case CopperTimeDilation is used.
        /// </summary>
        public float BasicTimeDilation = 0.75f;



        [Header("Selfish Perk")] [Range(0f, 1f)]
        public float GoldDropChance = 0.3f;
        public int GoldDropMin = 1; 
        /// <summary>
        /// Passed as the exclusive upper bound of the integer Random.Range, so values of 1 and 5
        /// give 1 to 4 coins.
        /// </summary>
        public int GoldDropMax = 5;

        [Header("Foolish Perk")] [Range(0f, 1f)]
        public float ChanceForSelfHarm = 0.3f;
        public float EnemyExtraDamage = 15f;
        public float SelfHarmDamage = 15f;
        
        [Header("Aggressive Perk")] 
        public float AggressiveExtraDamage = 5f;

        [Header("Burning Ice Pickaxe")] 
        public float DamageToMagicBonus = 5f;

        [Header("Silver Pickaxe")] 
        public float DamageToUncleanBonus = 5f;
        
        [Header("Copper Pickaxe")] 
        public float CopperTimeDilation = 0.25f;
        
        
        private InputData inputData;
        private uint buttonId;
        private MovementData zaldezoMD;
        private Weapon currentTool = null;
        private ZaldezoCombatMoves zaldezoCombatMoves;
        private PlayerController playerController;
        private bool isInTargetingMode;
        /// <summary>
        /// Set by EndLoop so the dash starts at most once per move, even when several end
        /// conditions hold in the same frame or in later frames.
        /// </summary>
        private bool triggeredDashed = false;
        /// <summary>
        /// Aim direction with its y scaled by the isometric vertical ratio; it sets both the
        /// indicator angle and the dash line.
        /// </summary>
        private Vector2 lastValidDirection;
        private Vector2 initialDirection;
        private GameObject DirectionIndicatorInstance;
        private CombatMove CM;
        
        #region Dash Vars

        /// <summary>
        /// Cached delegate, so the same callback instance is passed to ProcessPersistentEvents
        /// every frame.
        /// </summary>
        private DorvinoBusSystem.FrameEventCallback OnEntityKilled_cb;
        
        /// <summary>
        /// Once true, OnUpdate moves the player each frame.
        /// </summary>
        private bool targetPositionSet = false;
        private Vector2 initialPlayerPos;
        private Vector2 landPosition;
        /// <summary>
        /// Point a full DashDistance along the aim. MoveZaldezo lerps toward it even when
        /// landPosition is closer.
        /// </summary>
        private Vector2 maxDistanceLandPosition;
        private Vector3 lastTargetPosition;
        private float targetTravelledSinceLastFrame;
        private float inAirTimelapse = 0;
        private float timelapse = 0;
        private float currentDistance;
        /// <summary>
        /// Negative until AdjustValuesForSpeed first stores the unscaled DashInAirTime.
        /// </summary>
        private float baseDashInAirTime = -1f;
        private float distanceToActualPosition;
        private Spine.Unity.SkeletonAnimation anim;

        #endregion

        

        /// <summary>
        /// Caches components and the button that started the move, so OnUpdate can tell when a
        /// different button is pressed. Without an equipped tool the move is force-cancelled, and
        /// CalculateDashDistance then does nothing.
        /// </summary>
        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            OnEntityKilled_cb = OnEntityKilled;

            inputData = sourceEntity.GetComponent<InputData>();
            buttonId = inputData.LastButtonPressedId;
            zaldezoMD = sourceEntity.GetComponent<MovementData>();
            zaldezoCombatMoves = sourceEntity.GetComponent<ZaldezoCombatMoves>();
            playerController = sourceEntity.GetComponent<PlayerController>();
            CM = GetComponent<CombatMove>();
            initialDirection = zaldezoMD.Facing;
            anim = sourceEntity.GetComponent<Spine.Unity.SkeletonAnimation>();
            landPosition = sourceEntity.transform.position;

            currentTool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            if (currentTool == null)
            {
                zaldezoCombatMoves.ForceCancelActiveMove(true);
            }

            CalculateDashDistance();
        }

        /// <summary>
        /// The order of steps matters. The targeting timer and the button check can each call
        /// EndLoop, which sets targetPositionSet, so MoveZaldezo can run in the same frame that
        /// aiming ends. Any tool other than the pickaxe cancels the move before that. The button
        /// check ignores isInTargetingMode, so releasing the button before bearclaw_start completes
        /// starts the dash at once.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();

            bool secondaryIsPressed = inputData.SecondaryIsPressed;

            if (isInTargetingMode)
            {
                timelapse += Time.deltaTime;

                if (timelapse >= TargetingWindowDuration)
                {
                    EndLoop();
                }
            }

            var eqTool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            if (eqTool == null || (eqTool != null && eqTool.Id != "tool_pickaxe"))
            {
                zaldezoCombatMoves.ForceCancelActiveMove(true);
                return;
            }

            if (!secondaryIsPressed || (secondaryIsPressed && inputData.LastButtonPressedId != buttonId))
            {
                EndLoop();
            }

            if (isInTargetingMode)
            {
                // With a controller the indicator only updates while the stick is held, so it
                // keeps the last aim. Keyboard players aim with the mouse every frame.
                if (movementData.InputDirection != Vector2.zero || DorvinoInput.GetCurrentDorvinoController(playerController) == scriptableobjects.datatypes.SupportedController.Keyboard)
                {
                    RotateDirectionIndicator();
                    HighlightTargets();
                }
            }

            if (targetPositionSet)
            {
                MoveZaldezo();
            }

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityKilled, UniqueName,
                OnEntityKilled_cb);
        }

        public override void OnAnimationEvent(string animationName, string eventName,
            float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (animationName == "pickaxe_dash" && eventName == "Start")
            {
                // The damage circle lasts as long as the dash, using whatever DashInAirTime holds
                // when this event fires.
                var damager = GetComponent<Damager>();
                damager.DamagerData.CircleLifetime = DashInAirTime;

                entity.PostSelfEvent(DorvinoEvents.SpawnDamager);
            }

            if (animationName == "bearclaw_start" && eventName == "Complete")
            {
                // With the tag, time runs at 0.25 instead of 0.75 while aiming.
                float finalTimeDilation = sourceEntity.HasTag("pickaxe_time_dilation") ? CopperTimeDilation : BasicTimeDilation;
                DorvinoTime.SetGameplayTimeScale(finalTimeDilation);
                    
                DirectionIndicatorInstance = DirectionIndicator.Spawn(sourceEntity.transform, Vector3.zero);
                RotateDirectionIndicator();
                
                
                
                ChangeEntityAnimation("bearclaw_idle", true);
                isInTargetingMode = true;
            }
        }

        /// <summary>
        /// On a controller this falls back to the facing when the stick is neutral. With the
        /// keyboard it takes the world-space vector from the player to the mouse. In both cases the
        /// y is scaled by the isometric vertical ratio before it is stored.
        /// </summary>
        private void CalculateDesiredDirection()
        {
            Vector2 desiredDirection;
            
            if (DorvinoInput.GetCurrentDorvinoController(playerController) != scriptableobjects.datatypes.SupportedController.Keyboard)
            {
                desiredDirection = movementData.InputDirection == Vector2.zero ? movementData.Facing : movementData.InputDirection;
            }
            else
            {
                Vector3 mouseWorldPosition = Globals.Instance.InGameCamera.ScreenToWorldPoint(Input.mousePosition);
                desiredDirection = mouseWorldPosition - sourceEntity.transform.position;
            }
            
            lastValidDirection = new Vector2(desiredDirection.x, desiredDirection.y * Constants.Isometric.IsometricVerticalRatio);;
        }

        private void RotateDirectionIndicator()
        {
            CalculateDesiredDirection();
            
            // Atan2 gives the aim angle in degrees around z, so (1,1) gives 45. The indicator
            // keeps a fixed 60 degree tilt on x.
            float angle = Mathf.Atan2(lastValidDirection.y, lastValidDirection.x) * Mathf.Rad2Deg ; 
            DirectionIndicatorInstance.transform.rotation =  Quaternion.Euler(60f, 0, angle);
        }
        
        /// <summary>
        /// Switches from aiming to dashing: it removes the indicator, takes a final aim, picks the
        /// landing point, makes the colliders triggers, restores normal time and plays
        /// pickaxe_dash. AdjustValuesForSpeed runs last, so DashInAirTime is rescaled before the
        /// first MoveZaldezo.
        /// </summary>
        private void EndLoop()
        {
            if (triggeredDashed)
                return;
            triggeredDashed = true;

            if (DirectionIndicatorInstance != null)
            {
                DirectionIndicatorInstance.Recycle();
                DirectionIndicatorInstance = null;
            }

            CalculateDesiredDirection();
            
            // Reset so the new dash lerps from zero progress.
            inAirTimelapse = 0f;
            currentDistance = 0f;
            SetTargetPosition();
            ConfigureZaldezo(false);


            isInTargetingMode = false;
            DorvinoTime.SetGameplayTimeScale(1.0f);
            ChangeEntityAnimation("pickaxe_dash", false);
            AdjustValuesForSpeed();
        }
        
        public override void OnCanceled()
        {
            base.OnCanceled();

            ResetCMState();
        }

        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();

            ResetCMState();
        }

        /// <summary>
        /// Asks target selection for enemies within DashDistance and posts Targeted to each one
        /// whose direction lies within 30 degrees of the player's facing. An enemy 20 degrees off
        /// the facing is flagged; one at 40 degrees is not. The scan stops at the first entry that
        /// is null or has no transform.
        /// </summary>
        private void HighlightTargets()
        {
            var targets = Globals.Instance.TargetSelection.GetPickaxeTarget(sourceEntity.transform.position, DashDistance, 1 << LayerMask.NameToLayer("Enemy"));
            if (targets != null)
            {
                for (int i = 0; i < targets.Length; i++)
                {
                    var t = targets[i];

                    if (t == null || t.transform == null)
                        break;
                    
                    Vector3 zaldezoPos = sourceEntity.transform.position;
                    Vector3 targetPos = t.transform.position;
                    Vector3 targetDirection = (targetPos - zaldezoPos).normalized;
                    float distance = DorvinoMath.IsometricDistanceHack(targetPos, zaldezoPos);
                    float angleToZALDEZO = Vector2.Angle(movementData.Facing, targetDirection);
                    

                    if (Mathf.Abs(angleToZALDEZO) <= 30f)
                    {
                        var targetEntity = t.GetComponent<Entity>();
                        targetEntity.PostSelfEvent(DorvinoEvents.Targeted);
                    }
                }
            }
        }
        
        /// <summary>
        /// Coins only drop when this player made the kill and has the pickaxe_extra_kopeks tag.
        /// Each such kill rolls GoldDropChance once, then spawns the rolled number of coin pickups
        /// at the victim's position.
        /// </summary>
        private void OnEntityKilled(DorvinoEventArgs eventArgs)
        {
            var entityKilledEventArgs = eventArgs as EntityKilledEventArgs; 
            if (entityKilledEventArgs.Killer == sourceEntity && sourceEntity && sourceEntity.HasTag("pickaxe_extra_kopeks"))
            {
                if (MathHelpers.Chance01(GoldDropChance))
                {
                    int goldOnDrop = UnityEngine.Random.Range(GoldDropMin, GoldDropMax);
                    for (int i = 0; i < goldOnDrop; i++)
                    {
                        Globals.Instance.GameActions.SpawnItem("item_coin_pickup", entityKilledEventArgs.Entity.transform.position,
                            "drop");
                    }
                }
            }
        }

        /// <summary>
        /// Walks from the player toward the full-distance point in steps of 0.1, starting at 0.3,
        /// and tests a 0.4-radius circle against EnvironmentMask at each step. The first blocked
        /// step reverts to the previous point and ends the walk; an unblocked walk ends exactly at
        /// maxDistanceLandPosition. With DashDistance 5 and a wall first hit at the 2.1 probe,
        /// landPosition stays at the 2.0 probe. If the very first probe is blocked, landPosition is
        /// the start and the dash covers no distance.
        /// </summary>
        private void SetTargetPosition()
        {
            targetPositionSet = true;
            float orbSize = 0.4f;

            Collider2D destinationOrb = null;

            float desiredDistance = DashDistance;
            float probingStep = 0.1f;
            float currentProbedDistance = 0.2f;
            
            initialPlayerPos = sourceEntity.transform.position;
            Vector2 currentDestination = initialPlayerPos;
            Vector2 lastValidDestination = currentDestination;
            
            maxDistanceLandPosition = initialPlayerPos + (lastValidDirection.normalized * desiredDistance);

            while (destinationOrb == null &&
                   Vector3.Distance(currentDestination, maxDistanceLandPosition) > Mathf.Epsilon)

            {
                currentProbedDistance += probingStep;

                lastValidDestination = currentDestination;

                // Clamping puts the probe exactly on the max point once the full distance is
                // reached, which makes the Epsilon loop condition end.
                float probeT = Mathf.Clamp01(currentProbedDistance / desiredDistance);
                currentDestination = probeT >= 1f
                    ? maxDistanceLandPosition
                    : Vector2.Lerp(initialPlayerPos, maxDistanceLandPosition, probeT);

                //check if position is valid
                destinationOrb = Physics2D.OverlapCircle(currentDestination, orbSize, EnvironmentMask);

                if (destinationOrb)
                {
                    currentDestination = lastValidDestination;
                }
            }

            landPosition = currentDestination;
            // The real travel length; MoveZaldezo stops once the player has covered it, short of a
            // wall.
            distanceToActualPosition = Vector2.Distance(initialPlayerPos, landPosition);
        }

        /// <summary>
        /// Position is lerped along the full-length line by elapsed time over DashInAirTime, so
        /// speed doesn't depend on where a wall is. Movement stops once the covered distance
        /// reaches distanceToActualPosition or the time runs out. A distance of 5 over 0.7 s with a
        /// landing at 2.0 stops after about 0.28 s.
        /// </summary>
        private void MoveZaldezo()
        {
            inAirTimelapse += DorvinoTime.GetElapsedGameTime(sourceEntity);
            if (currentDistance < distanceToActualPosition && inAirTimelapse < DashInAirTime)
            {
                sourceEntity.transform.position = Vector3.Lerp(initialPlayerPos, maxDistanceLandPosition,
                    inAirTimelapse / DashInAirTime);
                currentDistance = Vector2.Distance(initialPlayerPos, sourceEntity.transform.position);
            }
        }

        /// <summary>
        /// False makes the source's colliders triggers for the dash; true turns them back.
        /// </summary>
        private void ConfigureZaldezo(bool enableCollider)
        {
            sourceEntity.CollidersSetTrigger(!enableCollider);
        }

        /// <summary>
        /// Shared by cancel and end, so both restore normal time, animation speed and solid
        /// colliders, drop the deflect tag and recycle any indicator left over from aiming.
        /// </summary>
        private void ResetCMState()
        {
            isInTargetingMode = false;
            DorvinoTime.SetGameplayTimeScale(1.0f);

            anim.timeScale = 1.0f;
            ConfigureZaldezo(true);

            if (sourceEntity.HasTag("deflect"))
            {
                sourceEntity.RemoveTag("deflect");
            }

            if (DirectionIndicatorInstance != null)
            {
                DirectionIndicatorInstance.Recycle();
                DirectionIndicatorInstance = null;
            }
        }

        /// <summary>
        /// Speeds up the animation and shortens the dash time by the same factor. Caching the first
        /// DashInAirTime stops repeated calls from compounding: 0.7 at multiplier 2 gives 0.35
        /// every time, not 0.175.
        /// </summary>
        private void AdjustValuesForSpeed()
        {
            anim.timeScale = DashSpeedMultiplier;
            // Sets the field itself, always starting from the first unscaled value.
            if (baseDashInAirTime < 0f)
            {
                baseDashInAirTime = DashInAirTime;
            }
            DashInAirTime = baseDashInAirTime / DashSpeedMultiplier;
        }
        
        /// <summary>
        /// Unknown enhancement ids are skipped; every known one scales the DashDistance field
        /// itself.
        /// </summary>
        private void CalculateDashDistance()
        {
            if (currentTool != null)
            {
                var enhancements = currentTool.Data.EnumAllEnhancements();
                foreach (var enhancement in enhancements)
                {
                    var enhancementDefinition = Globals.Content.Enhancements.GetById(enhancement);
                    if (enhancementDefinition != null)
                    {
                        DashDistance *= enhancementDefinition.DamageMods.RangeMultiplier;
                    }
                }
            }
        }
    }
}
