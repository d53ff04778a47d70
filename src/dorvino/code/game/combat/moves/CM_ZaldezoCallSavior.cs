/*
 * When an animation event named AnimationEvent fires, spawns the Savior prefab at the first
 * player's position.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_ZaldezoCallSavior : CombatMoveScript
    {   
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;

        public GameObject Savior;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (eventName != AnimationEvent)
                return;

            // Casting to Vector2 drops z, so the savior spawns at the first player's x and y with
            // z 0.
            var spawnPos = (Vector2)Globals.Instance.CurentGameState.Players[0].transform.position;
            Object.Instantiate(Savior, spawnPos, Quaternion.identity);
        }
    }
}
