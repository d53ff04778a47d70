/*
 * Controls damage immunity and animation speed during the move. Starting the move clears
 * IgnoreDamage and restores normal playback speed. GoToGodMode sets IgnoreDamage once and ramps
 * the skeleton's time scale toward 2 over about 2 seconds. Ending or cancelling the move sets
 * IgnoreDamage and resets the time scale to 1. OnCombatMoveStart fetches the components that the
 * other methods use.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_LeshyRegeneration_L2 : CombatMoveScript
    {
        private CharacterStats charStats;
        private Spine.Unity.SkeletonAnimation anim;
        private bool triggerGodMode=false;
        public CM_LeshyRegeneration_L2()
        {
        }
        private IEnumerator SpeedUpAnim(float animSpeed, float durationToMaxSpeed)
        {
            float initSpeed = this.anim.timeScale;
            // t grows by deltaTime/duration each frame; with duration 2 at 60 fps it reaches 1
            // after about 120 frames. The loop exits before applying t = 1, so the last speed set
            // falls just short of the target.
            for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / durationToMaxSpeed)
            {
                float newSpeed = Mathf.Lerp(initSpeed, animSpeed, t);
                this.anim.timeScale = newSpeed;
                yield return null;
            }
        }

        public override void OnCanceled()
        {
            base.OnCanceled();
            charStats.IgnoreDamage = true;
            anim.timeScale = 1.0f;
        }
        public void GoToGodMode()
        {
            // The flag makes repeated calls do nothing until OnCombatMoveStart clears it.
            if (triggerGodMode)
                return;
            this.triggerGodMode = true;
            charStats.IgnoreDamage = true;
            StartCoroutine(this.SpeedUpAnim(2.0f, 2.0f));
        }
        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();
            charStats.IgnoreDamage = true;
            anim.timeScale = 1.0f;
        }

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();

            charStats = sourceEntity.GetComponent<CharacterStats>();
            anim = sourceEntity.GetComponent<SkeletonAnimation>();

            charStats.IgnoreDamage = false;
            anim.timeScale = 1.0f;
            this.triggerGodMode = false;
        }
    }
}
