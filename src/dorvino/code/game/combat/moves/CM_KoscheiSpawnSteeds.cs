/*
 * Runs a channelled summon in which each steed is a pair of pooled gate objects placed on opposite
 * sides of the current room. When channel_start completes, OnAnimationEvent switches to the
 * looping channel and starts the SpawnSteeds coroutine. That coroutine spawns one steed level with
 * Players[0], then the rest at random heights with a random pause after each, and finally plays
 * channel_end. Each placement reads which side of the caster Players[0] is on at that moment. The
 * start and exit positions each walk up to the enclosing DorvinoRoom for its bounds.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_KoscheiSpawnSteeds : CombatMoveScript
    {
        /// <summary>
        /// Pooled prefab used for both the start and the exit gate of every steed; it must carry
        /// KoscheiGatesBehaviour.
        /// </summary>
        public GameObject Gate;
        /// <summary>
        /// Total steeds per cast, counting the first one aimed at Players[0]; with a value of 1 or
        /// less, only that first one spawns.
        /// </summary>
        public int NumberOfSteeds = 3;
        public float MinWaitBetweenSteeds = .1f;
        public float MaxWaitBetweeinSteeds = 1f;
        /// <summary>
        /// Inset from the room edges in world units, used for the gate x and for both ends of the
        /// random y range.
        /// </summary>
        public float SteedPositionPadding = 1f;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (animationName == "channel_start")
            {
                if (eventName == "Complete")
                {
                    // The loop animation is set before the coroutine starts, so the channel keeps
                    // playing while steeds appear.
                    ChangeEntityAnimation("channel_loop", true);
                    StartCoroutine(SpawnSteeds());
                }
            }
        }

        private IEnumerator SpawnSteeds()
        {
            var zaldezoGO = Globals.Instance.CurentGameState.Players[0].gameObject;
            bool zaldezoIsToTheRight = sourceEntity.transform.position.x < zaldezoGO.transform.position.x;
            // The first steed is lined up on the player's current y so it crosses their row; the
            // remaining ones use random heights.
            SpawnSteed(true);
            for (int i = 1; i < NumberOfSteeds; i++)
            {
                SpawnSteed(false);
                // The pause follows each later spawn, so NumberOfSteeds = 3 runs: aimed steed,
                // steed, wait, steed, wait, then channel_end.
                yield return new WaitForSeconds(UnityEngine.Random.Range(MinWaitBetweenSteeds, MaxWaitBetweeinSteeds));
            }
            ChangeEntityAnimation("channel_end", false);
        }

        private Vector2 GetEndGatePos(Vector2 exitPos)
        {
            DorvinoRoom room = GetCurrentRoom();
            GameObject zaldezoGO = Globals.Instance.CurentGameState.Players[0].gameObject;
            bool zaldezoIsToTheRight = sourceEntity.transform.position.x < zaldezoGO.transform.position.x;

            float entryX;
            // The exit gate goes on the player's side, opposite the start gate. For a room centred
            // at x = 0 with Size.x = 20 and padding 1, it sits at x = 9 when the player is to the
            // right and at x = -9 otherwise. Its y is copied from the start gate, so the steed
            // crosses horizontally.
            if (zaldezoIsToTheRight) entryX = room.transform.position.x + room.Size.x / 2 - SteedPositionPadding;
            else entryX = room.transform.position.x - room.Size.x / 2 + SteedPositionPadding;
            return new Vector2(entryX, exitPos.y);
        }

        private Vector2 GetStartGatePosition(bool forceOnZaldezo)
        {
            DorvinoRoom room = GetCurrentRoom();
            GameObject zaldezoGO = Globals.Instance.CurentGameState.Players[0].gameObject;
            bool zaldezoIsToTheRight = sourceEntity.transform.position.x < zaldezoGO.transform.position.x;

            float gateX;
            // The start gate goes on the edge away from the player, so the steed runs across the
            // room towards their side.
            if (zaldezoIsToTheRight) gateX = room.transform.position.x - room.Size.x / 2 + SteedPositionPadding;
            else gateX = room.transform.position.x + room.Size.x / 2 - SteedPositionPadding;

            // The random y stays inside the padded height: centre y = 0, Size.y = 10 and padding 1
            // give a range of -4 to 4.
            float gateY = UnityEngine.Random.Range(room.transform.position.y - room.Size.y / 2 + SteedPositionPadding, room.transform.position.y + room.Size.y / 2 - SteedPositionPadding);
            return new Vector2(gateX, forceOnZaldezo ? zaldezoGO.transform.position.y : gateY);
        }

        /// <summary>
        /// Walks up the parent chain to the nearest DorvinoRoom and returns null if there is none;
        /// callers here use the result without a null check.
        /// </summary>
        private DorvinoRoom GetCurrentRoom()
        {
            Transform current = sourceEntity.transform.parent;
            while (current != null)
            {
                var room = current.GetComponent<DorvinoRoom>();
                if (room)
                {
                    return room;
                }

                current = current.parent;
            }

            return null;
        }

        private void SpawnSteed(bool TowardsZaldezo)
        {
            var zaldezoGO = Globals.Instance.CurentGameState.Players[0].gameObject;
            bool zaldezoIsToTheRight = sourceEntity.transform.position.x < zaldezoGO.transform.position.x;

            // The start gate is spawned first because the exit gate takes its y from the start
            // gate's actual position.
            GameObject startGateGO = ObjectPoolExtensions.Spawn(Gate, GetStartGatePosition(TowardsZaldezo));
            var startGate = startGateGO.GetComponent<KoscheiGatesBehaviour>();
            // Spawner marks the gate the steed leaves from. Its orientation follows the player's
            // side, and the exit gate is set to the opposite.
            startGate.Spawner = true;
            startGate.RightOrientation = zaldezoIsToTheRight;

            GameObject exitGateGO = ObjectPoolExtensions.Spawn(Gate, GetEndGatePos(startGateGO.transform.position));
            var exitGate = exitGateGO.GetComponent<KoscheiGatesBehaviour>();
            exitGate.Spawner = false;
            exitGate.RightOrientation = !zaldezoIsToTheRight;

            // This link from start to exit is the only connection between the two gates; the exit
            // gate gets no reference back.
            startGate.TargetGate = exitGateGO;
        }
    }
}
