/*
 * Runs a multi-stage boss fight. GetReferences caches components and sets the idle animation and
 * damage immunity for the starting stage. GoToLvl2 and GoToLvl3 change the stage, and the end of
 * named transition combat moves swaps the idle animation and, for stage 3, lifts immunity.
 * Burrowing hands are spawned once per stage and then reused. Each call moves them to probed
 * positions near the boss or the player and revives them. A legs object is hidden during combat
 * moves and flipped to match facing. Minions are tracked in a list, and dead ones are removed
 * whenever they are counted.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class CorruptedLeshyBehaviour : DorvinoBehaviour
    {
        //fight variabels
        public float MaxHandsSpawnDistance = 10f;
        [Header("Burrow Hands")]
        public GameObject FrontArmGO_L2;
        public GameObject BackArmGO_L2;
        [HideInInspector]
        public Entity BackArmEntity_L2;
        [HideInInspector]
        public Entity FrontArmEntity_L2;
        public GameObject FrontArmGO_L3;
        public GameObject BackArmGO_L3;
        [HideInInspector]
        public Entity BackArmEntity_L3;
        [HideInInspector]
        public Entity FrontArmEntity_L3;
        public LayerMask SpawnHandCollisionLayer;

        [Header("Idle hands colliders")]
        public GameObject LegsGO;

        [Header("Pathfinder collider")]
        public Collider2D PathfinderCollider;


        [Header("State transitions")]
        [Range(0f, 1f)]
        public float HPTriggerForStage2 = 0.8f;
        [Range(0f, 1f)]
        public float HPTriggerForStage3 = 0.4f;
        public LeshyFightStage CurentLeshyStage;

        /// <summary>
        /// Summoned minions. Entries with no willpower left are removed in GetMinionsCount.
        /// </summary>
        List<CharacterStats> MinionsRoot;

        /// <summary>
        /// Starts at zero. Mathf.Sign(0) is 1, so facing right at the start causes no flip, while
        /// facing left flips the legs.
        /// </summary>
        float lastFacingX;
        MovementData movementData;

        CharacterStats charStats;
        CharacterState charState;
        CombatMoves cm;
        NodeCanvas.BehaviourTrees.BehaviourTreeOwner behaviourTree;
        AnimationPlayback animationPlayback;

        /// <summary>
        /// Start and AddMinion both create the list if it is missing, since AddMinion may run
        /// before Start.
        /// </summary>
        void Start()
        {
            if (MinionsRoot == null)
                MinionsRoot = new List<CharacterStats>();
        }

        public override void GetReferences()
        {
            base.GetReferences();
            charStats = GetComponent<CharacterStats>();
            charState = GetComponent<CharacterState>();
            movementData = GetComponent<MovementData>();
            behaviourTree = GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>();
            cm = GetComponent<CombatMoves>();
            animationPlayback = GetComponent<AnimationPlayback>();

            // Starting in stage 2 makes the boss immune to damage. That only ends when the
            // teleport move into stage 3 finishes (see CombatMoveEndedHandler). Starting in stage
            // 3 leaves IgnoreDamage unchanged.
            if (CurentLeshyStage == LeshyFightStage.LeshyFightStage2)
            {
                charStats.IgnoreDamage = true;
                charState.IdleAnimation = "L2_idle";
                animationPlayback.defaultAnimationName = "L2_idle";
            }
            else if (CurentLeshyStage == LeshyFightStage.LeshyFightStage3)
            {
                charState.IdleAnimation = "L3_idle";
                animationPlayback.defaultAnimationName = "L3_idle";
            }

            UpdatepathfindingGridForLeshy();
        }

        void Update()
        {
            UpdateLegsColliders();
        }
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId == DorvinoEvents.CombatMoveStarted)
                CombatMoveStartedHandler(eventArgs);

            if (eventId == DorvinoEvents.CombatMoveEnded)
                CombatMoveEndedHandler(eventArgs);

            if (eventId == DorvinoEvents.Destroyed)
                EntityKilledEventHandler(eventArgs);
        }

        public int GetMinionsCount()
        {
            if (MinionsRoot == null)
                return 0;

            //clean up death minions
            for (int i = MinionsRoot.Count - 1; i >= 0; --i)
            {
                if (MinionsRoot[i].CurrentWillpower <= 0)
                {
                    MinionsRoot.RemoveAt(i);
                }
            }

            return MinionsRoot.Count;
        }

        public void AddMinion(GameObject Minion)
        {
            if (MinionsRoot == null)
                MinionsRoot = new List<CharacterStats>();

            MinionsRoot.Add(Minion.GetComponent<CharacterStats>());
        }

        void UpdateLegsColliders()
        {
            if (movementData.Facing.x == 0)
                return;

            // Example: lastFacingX 0 and Facing.x -0.5 give signs 1 and -1. The legs scale becomes
            // (-1,1,1) and lastFacingX becomes -0.5, so later frames that still face left do
            // nothing.
            bool isFacingInXAxes = Mathf.Sign(movementData.Facing.x) == Mathf.Sign(lastFacingX);
            var enableFlip = !isFacingInXAxes;
            if (enableFlip)
            {
                LegsGO.transform.localScale = new Vector3(Mathf.Sign(movementData.Facing.x), 1, 1);
                lastFacingX = movementData.Facing.x;
            }
        }

        /// <summary>
        /// The legs colliders are hidden while any combat move runs and come back when it ends.
        /// </summary>
        void CombatMoveStartedHandler(DorvinoEventArgs eventArgs)
        {
            LegsGO.SetActive(false);
        }

        void CombatMoveEndedHandler(DorvinoEventArgs eventArgs)
        {
            LegsGO.SetActive(true);

            var moveArgs = eventArgs as CombatMoveEndedEventArgs;
            if (moveArgs != null)
            {
                // The move name must match exactly; the idle animation changes only after the
                // transition move ends, not when GoToLvl2 or GoToLvl3 is called.
                if (moveArgs.Name == "LeshySpawnEnemies_LVL_1_to_LVL_2")
                {
                    charState.IdleAnimation = "L2_idle";
                }

                if (moveArgs.Name == "LeshyTeleport_LVL_2_to_LVL_3")
                {
                    charState.IdleAnimation = "L3_idle";
                    // This is the only place in this class that lifts the immunity set by GoToLvl2
                    // or GoToLvl3.
                    charStats.IgnoreDamage = false;
                }
            }
        }

        /// <summary>
        /// Changes the default animation and makes the boss immune at once. The idle animation and
        /// the removal of immunity wait for the teleport move to end.
        /// </summary>
        public void GoToLvl3()
        {
            CurentLeshyStage = LeshyFightStage.LeshyFightStage3;
            animationPlayback.defaultAnimationName = "L3_idle";
            charStats.IgnoreDamage = true;
        }

        public void GoToLvl2()
        {
            charStats.IgnoreDamage = true;
            CurentLeshyStage = LeshyFightStage.LeshyFightStage2;
            animationPlayback.defaultAnimationName = "L2_idle";
        }

        /// <summary>
        /// Unity's null check also counts a destroyed hand as missing, so it is spawned again; a
        /// hand that still exists is reused.
        /// </summary>
        public void SpawnBurrowHands_L2()
        {
            if (BackArmEntity_L2 == null)
            {
                var backArm = BackArmGO_L2.Spawn();
                BackArmEntity_L2 = backArm.GetComponent<Entity>();
            }

            if (FrontArmEntity_L2 == null)
            {
                var frontArm = FrontArmGO_L2.Spawn();
                FrontArmEntity_L2 = frontArm.GetComponent<Entity>();
            }

            // The back arm probes to the right of the anchor point and the front arm to the left.
            BackArmEntity_L2.transform.position = GetHandSpawnLocation(false);
            FrontArmEntity_L2.transform.position = GetHandSpawnLocation(true);

            // The hands are revived with "spawn" each call, so a reused hand that was beaten comes
            // back.
            BackArmEntity_L2.GetComponent<CharacterState>().ReviveNonZaldezoEntity("spawn");
            FrontArmEntity_L2.GetComponent<CharacterState>().ReviveNonZaldezoEntity("spawn");

            var zaldezoEntity = Globals.Instance.EntityStore.GetEntityWithTag(Strings.EntityTags.Zaldezo);
            BackArmEntity_L2.GetComponent<LeshyHand_L2_Behaviour>().Target = zaldezoEntity.transform;
            FrontArmEntity_L2.GetComponent<LeshyHand_L2_Behaviour>().Target = zaldezoEntity.transform;  
        }

        public void SpawnBurrowHands_L3(LeshyHandMode LeshyHandMode)
        {
            if (BackArmEntity_L3 == null)
            {
                var backArm = BackArmGO_L3.Spawn();
                BackArmEntity_L3 = backArm.GetComponent<Entity>();
            }

            if (FrontArmEntity_L3 == null)
            {
                var frontArm = FrontArmGO_L3.Spawn();
                FrontArmEntity_L3 = frontArm.GetComponent<Entity>();
            }

            BackArmEntity_L3.transform.position = GetHandSpawnLocation(false);
            FrontArmEntity_L3.transform.position = GetHandSpawnLocation(true);

            BackArmEntity_L3.GetComponent<CharacterState>().ReviveNonZaldezoEntity("spawn");
            FrontArmEntity_L3.GetComponent<CharacterState>().ReviveNonZaldezoEntity("spawn");

            // Sweep mode makes both hands immune; smash mode leaves them able to take damage.
            BackArmEntity_L3.GetComponent<CharacterStats>().IgnoreDamage = LeshyHandMode == LeshyHandMode.LeshyHandModeSweep;
            FrontArmEntity_L3.GetComponent<CharacterStats>().IgnoreDamage = LeshyHandMode == LeshyHandMode.LeshyHandModeSweep;

            BackArmEntity_L3.GetComponent<LeshyHand_L3_Behaviour>().LeshyHandMode = LeshyHandMode;
            FrontArmEntity_L3.GetComponent<LeshyHand_L3_Behaviour>().LeshyHandMode = LeshyHandMode;

            // Clears TriggerDisappear from any earlier use of the reused hands.
            BackArmEntity_L3.GetComponent<LeshyHand_L3_Behaviour>().TriggerDisappear = false;
            FrontArmEntity_L3.GetComponent<LeshyHand_L3_Behaviour>().TriggerDisappear = false;

            // In smash mode every hand that exists, stage 2 ones included, is aimed at the entity
            // tagged Zaldezo.
            if (LeshyHandMode == LeshyHandMode.LeshyHandModeSmash)
            {
                var zaldezoEntity = Globals.Instance.EntityStore.GetEntityWithTag(Strings.EntityTags.Zaldezo);
                if (BackArmEntity_L2)
                    BackArmEntity_L2.GetComponent<LeshyHand_L2_Behaviour>().Target = zaldezoEntity.transform;

                if (FrontArmEntity_L2)
                    FrontArmEntity_L2.GetComponent<LeshyHand_L2_Behaviour>().Target = zaldezoEntity.transform;

                if (BackArmEntity_L3)
                    BackArmEntity_L3.GetComponent<LeshyHand_L3_Behaviour>().Target = zaldezoEntity.transform;

                if (FrontArmEntity_L3)
                    FrontArmEntity_L3.GetComponent<LeshyHand_L3_Behaviour>().Target = zaldezoEntity.transform;

            }
        }

        /// <summary>
        /// Tries up to 10 random points and returns the first one whose radius-3 area holds no
        /// collider on SpawnHandCollisionLayer, or only ones tagged Player. If all ten fail, it
        /// returns the boss's own position.
        /// </summary>
        Vector2 GetHandSpawnLocation(bool isLeftHand)
        {
            int tryNum = 0;
            var zaldezoEntity = Globals.Instance.EntityStore.GetEntityWithTag(Strings.EntityTags.Zaldezo);
            while (tryNum < 10)
            {
                tryNum++;

                // The left hand is offset -3 to -1 on x and the right hand 1 to 3; both get -3 to
                // 3 on y.
                var probeX = UnityEngine.Random.Range(isLeftHand ? -3f : 1f, isLeftHand ? -1f : 3f);
                var probeY = UnityEngine.Random.Range(-3f, 3f);

                // Example: boss at (5,0) and player at (8,0) are 3 apart, under the default
                // MaxHandsSpawnDistance of 10, so the boss is the anchor. A left probe of (-2,1)
                // gives (3,1). When the player is 10 or more away, the player's position is the
                // anchor instead.
                var leshyPosAsProb = Vector2.Distance(zaldezoEntity.transform.position, transform.position) < (MaxHandsSpawnDistance) ?  (Vector2)transform.position :  (Vector2)zaldezoEntity.transform.position;
                var probePosition = leshyPosAsProb + new Vector2(probeX, probeY);
                var floorHit = Physics2D.OverlapCircleAll(probePosition, 3f, SpawnHandCollisionLayer);

                if (floorHit.Length == 0)
                {
                    return probePosition;
                }

                // Set to false by any hit that is not tagged Player, which rejects this probe.
                var foundInvalidSpawnCollision = true;
                foreach(var collider in floorHit)
                {
                    if (collider != null && collider.tag != "Player")
                    {
                        foundInvalidSpawnCollision = false;
                    }
                }

                if (foundInvalidSpawnCollision)
                {
                    return probePosition;
                }
            }

            return transform.position;
        }

        public void UpdatepathfindingGridForLeshy()
        {
        }
        void EntityKilledEventHandler(DorvinoEventArgs eventArgs)
        {
            // The boss's death is posted as a persistent bus event, so pollers can pick it up in a
            // later frame.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.LeshyWasKilled);
        }
        /// <summary>
        /// Enables state, behaviour tree, movement, damage and the boss health bar. It then moves
        /// the boss to the Enemy layer.
        /// </summary>
        public void ReadyLeshyForBattle()
        {
            charState.enabled = true;
            behaviourTree.enabled = true;
            entity.MovementEnable(true);
            charStats.GodMode = false;
            GetComponent<engine.UI.ShowBossHealthBarOnStart>().enabled = true;
            gameObject.layer = LayerMask.NameToLayer("Enemy");
        }
    }
}
