/*
 * Runs a charging steed between two gates. Every frame it checks for overlaps: it damages the
 * first live character it touches, and once it reaches its target gate, both the steed and the
 * gate play disappear. Separately, once SteedLifetime of game time passes, the same disappear is
 * posted a single time for steed and gate. After its appear animation completes, it switches to a
 * looping run.
 */
using UnityEngine;

using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class KoscheiSteedBehaviour : DorvinoBehaviour
    {
        public LayerMask CollisionLayer;
        public float CollisionRadius = 0.5f;
        public AttackValues AttackValue;

        [HideInInspector]
        public GameObject TargetGate;
        public float SteedLifetime = 5.0f;

        /// <summary>
        /// Set after the first damaging hit, so the steed deals damage once in its whole life even
        /// if it passes through several characters.
        /// </summary>
        private bool damageDone;
        private float timelapse;
        private bool lifetimeExceded;
        private Collider2D[] hits;

        public override void GetReferences()
        {
            base.GetReferences();

            timelapse = 0;
            // Room for ten overlaps per check; extra colliders in the same frame are not
            // processed.
            hits = new Collider2D[10];
        }

        private void Update()
        {
            CheckCollision();

            CheckTimeLimit();
        }

        private void CheckTimeLimit()
        {
            if (lifetimeExceded)
            {
                return;
            }

            timelapse += DorvinoTime.GetElapsedGameTime(entity);

            // The comparison is strict: with the default 5, the steed disappears on the first
            // frame past 5 seconds, and lifetimeExceded stops further counting.
            if (timelapse > SteedLifetime && !lifetimeExceded)
            {
                lifetimeExceded = true;

                entity.PostSelfEvent(
                    DorvinoEvents.AnimationChanging, 
                    new AnimationChangingEventArgs() {
                        AnimationName = "disappear",
                        Loop = false,
                        DoNothingIfSameAnimation = true
                    } 
                );

                // TargetGate must be assigned, normally by the spawning gate; the gate is told to
                // disappear only if it carries an Entity.
                Entity TargetEntity = TargetGate.GetComponent<Entity>();
                if (TargetEntity){
                    TargetEntity.PostSelfEvent(
                        DorvinoEvents.AnimationChanging, 
                        new AnimationChangingEventArgs() {
                            AnimationName = "disappear",
                            Loop = false,
                            DoNothingIfSameAnimation = true
                        } 
                    );
                }
            }
        }

        private void CheckCollision()
        {
            int numCols = Physics2D.OverlapCircleNonAlloc(transform.position, CollisionRadius, hits, CollisionLayer);
            for (int i = 0; i < numCols; i++)
            {
                if (hits[i] == null)
                {
                    continue;
                }

                // Colliders with a CharacterState count as characters; only live ones with an
                // enabled hurtbox take damage.
                CharacterState hitState = hits[i].GetComponent<CharacterState>();
                if (hitState)
                {
                    if (!hitState.HasActiveState(LifecycleState.Dead))
                    {
                        CharacterStats charStats = hits[i].GetComponent<CharacterStats>();
                        if (!charStats.IsHurtboxDisabled && !damageDone)
                        {
                            // Damage uses the inspector AttackValue with zero vectors, from the
                            // steed to the character's entity.
                            CombatRules.ResolveAttackDamage(entity, hitState.Entity, AttackValue, Vector2.zero, Vector2.zero, false, false);
                            damageDone = true;
                        }
                    }
                }
                else if (TargetGate == hits[i].gameObject)
                {
                    // A collider without CharacterState that is the target gate ends the run; this
                    // repeats on every frame the two still overlap.
                    Entity TargetEntity = hits[i].GetComponent<Entity>();
                    if (TargetEntity){
                        TargetEntity.PostSelfEvent(
                            DorvinoEvents.AnimationChanging, 
                            new AnimationChangingEventArgs() {
                                AnimationName = "disappear",
                                Loop = false,
                                DoNothingIfSameAnimation = true
                            } 
                        );
                    }
                    entity.PostSelfEvent(
                        DorvinoEvents.AnimationChanging, 
                        new AnimationChangingEventArgs() {
                            AnimationName = "disappear",
                            Loop = false,
                            DoNothingIfSameAnimation = true
                        } 
                    );
                }
            }
        }

        #region Events
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId != DorvinoEvents.AnimationEvent)
            {
                return;
            }

            AnimationEventArgs animationEventArgs = eventArgs as AnimationEventArgs;

            // Once the spawn animation finishes, the steed runs in a loop until a disappear is
            // posted.
            if (animationEventArgs.AnimationName == "appear" && animationEventArgs.AnimationEvent == "Complete")
            {
                entity.PostSelfEvent(
                    DorvinoEvents.AnimationChanging,
                    new AnimationChangingEventArgs() {
                        AnimationName = "run",
                        Loop = true,
                    }
                );
            }
        }
        #endregion
    }
}
