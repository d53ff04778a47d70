/*
 * On the entity's Destroyed event, spawns ClonesNumber copies of a prefab, once, and parents them
 * to this object's parent. They appear offset from its position by SpawnOffset, mirrored to its
 * facing. Clones marked as ooze parts start the "StandardAppear" move with the "rise" animation
 * right away.
 */
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class SpawnOnDeath : DorvinoBehaviour
    {
        public GameObject SpawnPrefab;
        public int ClonesNumber = 2;
        public bool isOozePart;
        public Vector2 SpawnOffset = Vector2.zero;
        private bool alreadySpawned = false;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            // alreadySpawned makes the spawn happen once even if Destroyed arrives again.
            if (alreadySpawned)
                return;

            if (eventId == DorvinoEvents.Destroyed)
            {
                // Z is set to 0; without MovementData, no offset is applied.
                var spawnPosition = new Vector3(base.transform.position.x, base.transform.position.y, 0);
                MovementData movementData = entity.GetComponent<MovementData>();
                if (movementData)
                {
                    // A facing x of 0 counts as right. At (3, 1) with an offset of (2, 0.5),
                    // clones appear at (1, 1.5) when facing left and at (5, 1.5) when facing
                    // right.
                    var isFacingRight = (entity.GetComponent<MovementData>().Facing.x >= 0) ? true : false;
                    spawnPosition = new Vector3(spawnPosition.x + (!isFacingRight ? -(SpawnOffset.x) : SpawnOffset.x), spawnPosition.y + SpawnOffset.y, spawnPosition.z);
                }
                for (int i = 0; i < ClonesNumber; i++)
                {
                    GameObject clone = SpawnPrefab.Spawn(spawnPosition);
                    clone.transform.SetParent(transform.parent);
                    if (isOozePart)
                    {
                        CombatMoves combatMoves = clone.GetComponent<CombatMoves>();
                        combatMoves.ExecuteCombatMove(
                            combatMoveName: "StandardAppear",
                            startingAnimation: "rise",
                            0);
                    }
                }
                alreadySpawned = true;
            }
        }
    }
}
