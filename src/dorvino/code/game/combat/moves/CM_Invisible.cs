/*
 * When an animation event named AnimationEvent fires, from any animation, the source is made
 * invisible for Duration through InvisibilityEnabled. Each enemy within 5 units on targetMask then
 * has its active combat move force-canceled.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    class CM_Invisible : CombatMoveScript
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent = string.Empty;
        public float Duration = 2;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName == AnimationEvent)
            {
                sourceEntity.PostSelfEvent(DorvinoEvents.InvisibilityEnabled, new InvisibilityEventArgs()
                {
                    Duration = Duration
                });

                // The radius 5 is fixed here, and only the first nrHits entries of the returned
                // array are read.
                var collidersHit = DorvinoPhysics.GetAllEnemies(sourceEntity.transform, 5, targetMask, out int nrHits);
                for (int i = 0; i < nrHits; i++)
                {
                    var hit = collidersHit[i];
                    var combatMove = hit.GetComponent<CombatMoves>();
                    combatMove.ForceCancelActiveMove(false);
                }                
            }
        }
    }
}
