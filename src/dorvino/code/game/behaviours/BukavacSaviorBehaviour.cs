/*
 * Runs a short helper appearance in which the Bukavac lands, attacks the first enemy found within
 * 20 units, jumps away and recycles. In the land and jump states, curves over animation progress
 * drive camera zoom and the gameplay time scale, while the attack state pauses that progress.
 * Animation Complete events move it from one state to the next.
 */
using Spine.Unity;
using dorvino.code.engine;
using UnityEngine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;


namespace dorvino.code.game.behaviours
{
    public class BukavacSaviorBehaviour : DorvinoBehaviour
    {
        public AnimationCurve ZoomCurve;
        public AnimationCurve TimeCurve;

        private const string UniqueName = "BukavacSaviorBehaviour";
        private BukavacState bukavacState;
        private CombatMoves combatMoves;

        /// <summary>
        /// Game time spent in the current state, reset by ChangeState and divided by
        /// currentAnimationDuration to give a 0-to-1 progress.
        /// </summary>
        float timescale = 0.0f;
        float currentAnimationDuration;
        private SkeletonAnimation skelAnim;

        private float initialCameraSize;

        void Start()
        {
            initialCameraSize = Globals.Instance.InGameCamera.orthographicSize;
            skelAnim = this.GetComponent<SkeletonAnimation>();
            combatMoves = entity.GetComponent<CombatMoves>();
            RaycastHit2D[] hits = new RaycastHit2D[20];
            // A zero-direction cast of radius 20 on the Enemy layer works as an overlap test; its
            // result only decides between attacking on landing and a plain land animation.
            Physics2D.CircleCastNonAlloc(this.transform.position, 20, Vector2.zero, hits, Mathf.Infinity, 1 << LayerMask.NameToLayer("Enemy"));
            // ChangeState reads the land duration through skelAnim, so skelAnim has to be fetched
            // first.
            ChangeState(BukavacState.BukavacStateLand, "land");
            if (FoundTarget(hits) )
            {
                TriggerBukavacAttack("BukavacSaviorLand", "land");
            }
            else
            {
                DorvinoEventsHelper.ChangeAnimation(entity, "land");
            }
        }

        void Update()
        {
            if (bukavacState != BukavacState.BukavacStateAttack)
            {
                timescale += DorvinoTime.GetElapsedGameTime(entity);

                switch (bukavacState)
                {
                    case BukavacState.BukavacStateLand:
                        // With a 2-second land animation, after 0.5 seconds progress is 0.25, so
                        // the time scale becomes TimeCurve at 0.25 and the camera size becomes
                        // initial size times ZoomCurve at 0.25. This class writes the gameplay
                        // time scale only in this state.
                        DorvinoTime.SetGameplayTimeScale(TimeCurve.Evaluate(timescale / currentAnimationDuration));
                        Globals.Instance.InGameCamera.orthographicSize = initialCameraSize * ZoomCurve.Evaluate(timescale / currentAnimationDuration);
                        break;
                    case BukavacState.BukavacStateJump:
                        // Jump reads ZoomCurve backwards, from 1 down to 0, so the landing zoom
                        // plays in reverse while it leaves.
                        Globals.Instance.InGameCamera.orthographicSize = initialCameraSize * ZoomCurve.Evaluate(1 - (timescale / currentAnimationDuration));
                        break;
                }
            }
        }
            protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId != DorvinoEvents.AnimationEvent)
            {
                return;
            }
            var animationArgs = eventArgs as AnimationEventArgs;
            if (animationArgs.AnimationName == "land" && animationArgs.AnimationEvent == "Complete")
            {
                ChangeState(BukavacState.BukavacStateAttack, "puke");
                TriggerBukavacAttack("BukavacSaviorRanged", "puke");
            }

            if (animationArgs.AnimationName == "puke" && animationArgs.AnimationEvent == "Complete")
            {
                combatMoves.ForceCancelActiveMove(false);
                ChangeState(BukavacState.BukavacStateJump, "jump_simple");
                DorvinoEventsHelper.ChangeAnimation(entity, "jump_simple", true);
            }

            if(animationArgs.AnimationName == "jump_simple" && animationArgs.AnimationEvent == "Complete")
            {
                gameObject.Recycle();
            }
        }

        void TriggerBukavacAttack(string combatMove, string animation)
        {
            // Casts again rather than reusing the Start result. CircleCastNonAlloc fills results
            // from index 0, so whenever any hit exists, hits[0] is a valid target.
            RaycastHit2D[] hits = new RaycastHit2D[20];
            Physics2D.CircleCastNonAlloc(this.transform.position, 20, Vector2.zero, hits, Mathf.Infinity, 1 << LayerMask.NameToLayer("Enemy"));
            if (FoundTarget(hits))
            {          
                combatMoves.ExecuteCombatMove(combatMove, animation, 1 << LayerMask.NameToLayer("Enemy"), hits[0].transform);
            }
            else
            {
                // With no enemy in range it skips the attack and jumps straight away.
                ChangeState(BukavacState.BukavacStateJump, "jump_simple");
                DorvinoEventsHelper.ChangeAnimation(entity, "jump_simple", true);
            }
        }

        /// <summary>
        /// True when any slot holds a collider; unused slots keep default hits whose collider is
        /// null.
        /// </summary>
        bool FoundTarget(RaycastHit2D[] hits)
        {
            foreach(RaycastHit2D hit in hits)
            {
                if(hit.collider != null)
                {
                    return true;
                }
            }

            return false;
        }

        void ChangeState(BukavacState state , string AnimationName)
        {
            bukavacState = state;
            timescale = 0.0f;
            // The duration is looked up by animation name in the skeleton data on every state
            // change.
            currentAnimationDuration = skelAnim.skeletonDataAsset.GetSkeletonData(true).FindAnimation(AnimationName).duration;
        }
    }
}
