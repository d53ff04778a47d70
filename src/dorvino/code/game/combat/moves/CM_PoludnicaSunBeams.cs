/*
 * Calls down sun beams on the Poludnica's target when the configured animation event fires. The
 * number of beams comes from her health tier at move start. A coroutine spawns them one after
 * another with BeamDelay between them and tells each beam which entity is its source.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_PoludnicaSunBeams : CombatMoveScript
    {
        [Strings.DorvinoPropertyAttribute("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent = string.Empty;
        
        public float BeamsOffset = 3f;
        public float BeamDelay = 0.2f;

        /// <summary>
        /// Level 1 applies at 66% health and above, level 2 from 33% up to below 66%, and level 3
        /// below 33%.
        /// </summary>
        public int NoOfSunBeamsLevel_1 = 3;
        public int NoOfSunBeamsLevel_2 = 4;
        public int NoOfSunBeamsLevel_3 = 5;
        public GameObject SunBeam;

        private int maxSunBeamCout;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            var charStats = sourceEntity.GetComponent<CharacterStats>();
            // A HealthRatio of 0.2 gives 5 beams; 0.9 gives 3.
            if (charStats.HealthRatio < 0.33f)
            {
                maxSunBeamCout = NoOfSunBeamsLevel_3;
            }
            else if (charStats.HealthRatio < 0.66f)
            {
                maxSunBeamCout = NoOfSunBeamsLevel_2;
            }
            else
            {
                maxSunBeamCout = NoOfSunBeamsLevel_1;
            }
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (eventName == AnimationEvent)
            {
                StartCoroutine(SpawnBeams());
            }
        }

        private IEnumerator SpawnBeams()
        {
            // The target position is captured once, so later beams scatter around where the target
            // stood when the coroutine began, not where it moves. The first beam lands exactly
            // there, and the others land up to BeamsOffset away. With 5 beams and a 0.2 delay, the
            // last one appears 0.8 seconds after the first.
            Vector2 targetPos = state.CurrentTarget.transform.position;
            Vector2 beamPos = targetPos;
            for (int i = 0; i < maxSunBeamCout; i++)
            {
                if (i != 0)
                {
                    beamPos = targetPos + RandomTargetOffset();
                }
                var go = SunBeam.Spawn(beamPos);
                var skyBeam = go.GetComponent<PoludnicaSkyBeamBehaviour>();
                skyBeam.SourceEntity = sourceEntity;
                yield return new WaitForSeconds(BeamDelay);
            }
        }
        
        private Vector2 RandomTargetOffset()
        {
            // insideUnitCircle gives a random point within radius 1, so the offset spans a disc of
            // radius BeamsOffset.
            return BeamsOffset * Random.insideUnitCircle;
        }
    }
}
