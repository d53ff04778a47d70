/*
 * Lets a helper character revive the first player when its animation reaches a chosen event.
 * SetReadyToRevive arms a one-shot flag. The "Start" event of AnimationName turns on god mode.
 * When the flag is armed, the configured event turns god mode off, revives player 0 and disarms
 * the flag.
 */
using System;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using NodeCanvas.Framework;
using NodeCanvas.BehaviourTrees;
using UnityEngine;
using Spine.Unity;
using dorvino.code.game.scriptable_objects.narrative;

namespace dorvino.code.game.behaviours
{
    public class SaviorBehaviour : DorvinoBehaviour
    {
        public string AnimationName;
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;
        /// <summary>
        /// Passed to Revive as HealthPercentage; the inspector limits it to the range 0 to 1.
        /// </summary>
        [Range(0f, 1f)]
        public float HealthQuantity = .25f;
        private bool shouldRevive;

        public void SetReadyToRevive()
        {
            shouldRevive = true;
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var args = eventArgs as AnimationEventArgs;
                // God mode turns on at the start of the animation whether or not a revive is
                // armed, and only an armed configured event turns it off again. If AnimationEvent
                // is "Start", both branches run, in order, on the same event.
                if (args.AnimationName == AnimationName && args.AnimationEvent == "Start")
                {
                    var stats = GetComponent<CharacterStats>();
                    if (stats) stats.GodMode = true;
                }
                if (args.AnimationName == AnimationName && args.AnimationEvent == AnimationEvent && shouldRevive)
                {
                    var stats = GetComponent<CharacterStats>();
                    if (stats) stats.GodMode = false;

                    // Only the first entry in the game state's player list is revived.
                    CharacterState player = Globals.Instance.CurentGameState.Players[0].GetComponent<CharacterState>();
                    DeathReviveEventArgs reviveEventArgs = new DeathReviveEventArgs()
                    {
                        ReviveType = dorvino.code.game.scriptable_objects.narrative.DeathReviveType.RevivedByHelper,
                        HealthPercentage = HealthQuantity
                    };
                    player.Revive(reviveEventArgs);

                    // Clearing the flag makes each SetReadyToRevive call good for one revive.
                    shouldRevive = false;
                }
            }
        }
    }
}
