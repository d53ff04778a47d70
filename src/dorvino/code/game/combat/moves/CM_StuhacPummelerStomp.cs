/*
 * On the animation event named by AnimationEvent, spawns the wave damager at the entity and sets
 * the wave's source and target.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_StuhacPummelerStomp : CombatMoveScript
    {
        /// <summary>
        /// The attribute names a Strings member that lists the allowed event names.
        /// </summary>
        [Strings.DorvinoPropertyAttribute("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;
        public GameObject StuhaWaveDMG;

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
            // Matches on the event name alone, whichever animation raised it.
            if (eventName == AnimationEvent)
			{
                GameObject wave = StuhaWaveDMG.Spawn(sourceEntity.transform.position);
                DMG_StuhacWave waveDamger = wave.GetComponent<DMG_StuhacWave>();
                Damager damager = GetComponent<Damager>();

                waveDamger.Source = sourceEntity;
                waveDamger.Target = state.CurrentTarget;

            }
        }

	}
}
