/*
 * A tornado that pulls the first player toward itself each update while the player is within
 * TornadoEffectRadius. The pull pauses while the player performs "ZaldezoDodge" and while the
 * player is on the "Underground" layer. When the AppearAnim completes, it turns on its
 * CharacterState, behaviour tree and movement, and spawns a circular damager. After Lifetime
 * seconds of game time it runs the "StuhacTornadoDeath" combat move once. Initialize subscribes to
 * the player's events and OnDestroy unsubscribes, so Initialize must have run before the object is
 * destroyed.
 */
namespace dorvino.code.game.behaviours
{
    using combat;
    using engine;
    using game.combat.datatypes;
    using game.utils;
    using NodeCanvas.BehaviourTrees;
    using UnityEngine;

    class StuhacTornadoBehaviour : DorvinoBehaviour
    {
        public string AppearAnim = "appear";
        public string RunAnim = "idle";
        public string DeathAnim = "death";
        public float Lifetime = 6;
        public float TornadoEffectRadius = 5;
        public float AttractionScale = 1;
        public AnimationCurve AttractionCurve;
        public LayerMask TargetLayer;
        
        float timelapse;
        bool isDuringDeath;
        bool isPlayerDodging;
        Entity playerEntity;
        Vector2 attractionVector;
        public override void Initialize()
        {
            isPlayerDodging = false;
            // Only player index 0 is pulled and watched.
            playerEntity = Globals.Instance.CurentGameState.Players[0].Entity;
            playerEntity.RegisterForEvents(OnPlayerEvents);
        }
        public override void OnDestroy()
        {
            playerEntity.UnregisterFromEvents(OnPlayerEvents);
            base.OnDestroy();
        }

        /// <summary>
        /// Pull is suspended between the start and end of the player's "ZaldezoDodge" move.
        /// </summary>
        void OnPlayerEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if(eventId == DorvinoEvents.CombatMoveStarted)
            {
                CombatMoveEventArgs args = eventArgs as CombatMoveEventArgs;
                if(args.Settings.Name == "ZaldezoDodge")
                {
                    isPlayerDodging = true;
                }
            }
            else if(eventId == DorvinoEvents.CombatMoveEnded)
            {
                CombatMoveEndedEventArgs args = eventArgs as CombatMoveEndedEventArgs;
                if (args != null)
                {
                    if (args.Name == "ZaldezoDodge")
                    {
                        isPlayerDodging = false;
                    }
                }
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // Uses this entity's elapsed game time, so anything that scales its time also
            // stretches the Lifetime.
            timelapse += DorvinoTime.GetElapsedGameTime(this.entity);

            // isDuringDeath latches, so the death move is requested only once even though
            // timelapse keeps growing.
            if (!isDuringDeath && timelapse >= Lifetime)
            {
                isDuringDeath = true;

                var combatMove = GetComponent<CombatMoves>();
                if (combatMove)
                {
                    combatMove.ExecuteCombatMove("StuhacTornadoDeath", DeathAnim);
                }
            }

            // The pull runs on every update, including after the death move has started.
            ApplyTornadoEffect();
        }


        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var animEvent = eventArgs as AnimationEventArgs;
                if (animEvent.AnimationName == AppearAnim && animEvent.AnimationEvent == "Complete")
                {
                    // The state and behaviour tree are enabled only here, so the tornado neither
                    // thinks nor moves until its appear animation finishes.
                    GetComponent<CharacterState>().enabled = true;
                    GetComponent<BehaviourTreeOwner>().enabled = true;

                    entity.MovementEnable(true);

                    SpawnDamager();
                }
            }
        }

        private void SpawnDamager()
        {
            var damagerPresset = Globals.Content.Damagers.GetById("Circular");

            var damager = damagerPresset.Spawn(transform);
            damager.transform.position = transform.position;

            var damagerScript = damager.GetComponent<DamagerAttackScript>();

            var damagerState = GetComponent<Damager>();

            // The attack values come from this tornado's entity combined with the Damager
            // component on this object.
            var attackValues = CombatRules.ComputeAttackValues(entity, damagerState); ;

            damagerScript.SetProperties(damagerState.DamagerData, attackValues, new CombatMoveInstanceData() ,1);

            damagerScript.Configure(entity, new(), Vector2.zero, TargetLayer);
        }

        void ApplyTornadoEffect()
        {
            var distance = Vector2.Distance(playerEntity.transform.position, transform.position);

            // The 0.1 lower bound stops the pull once the player is essentially at the centre,
            // where the direction would be unstable.
            if(distance < TornadoEffectRadius && distance > 0.1f && !isPlayerDodging && playerEntity.gameObject.layer != LayerMask.NameToLayer("Underground"))
            {
                // The curve input is 0 at the edge of the radius and nears 1 at the centre. For
                // example, with radius 5 and distance 2, the input is (5 - 2) / 5 = 0.6, and the
                // strength is Evaluate(0.6) × AttractionScale.
                var durationPerc = AttractionCurve.Evaluate((TornadoEffectRadius - distance) / TornadoEffectRadius) * AttractionScale;

                attractionVector = ((transform.position - playerEntity.transform.position).normalized) * durationPerc ;

                // The strength is scaled by elapsed time and moves the transform directly,
                // bypassing physics. A strength of 2 with a 0.016 s frame moves the player 0.032
                // units toward the tornado.
                playerEntity.transform.position += (Vector3)attractionVector * (DorvinoTime.GetElapsedGameTime(this.entity));
            }
        }
    }
}
