/*
 * Boss moves triggered by a configured animation event. One spawns a randomly chosen minion at the
 * centre of the room that holds the boss, after an optional effect and a 0.3 second delay. It then
 * registers the minion with the boss, strips its XP and loot, and can limit its life and mark it
 * friendly to the boss. The other move tries to break the player's equipped hammer and tool.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.game.behaviours;
using dorvino.code.game.map_generation;
using System.Collections.Generic;
using dorvino.code.game.combat.datatypes;
using System.Linq;

namespace dorvino.code.game.combat.moves {

    public class CM_BigBearSpawnEnemies : CombatMoveScript {
        public GameObject Vfx;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent; 

        public buffs.Buff FriendlyBuff;

        public float Lifetime;
        
        /// <summary>
        /// Cached after the first successful lookup; a null result is looked up again on the next
        /// event.
        /// </summary>
        DorvinoRoom currentRoom;
        
        public List<GameObject> Minion;
        
        

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam) {

            if (eventName == AnimationEvent) {
                if (currentRoom == null) {currentRoom = GetCurrentRoom();}
                if (currentRoom) {
                    // Random.Range with ints excludes the upper bound, so the index runs from 0 to
                    // Count - 1; with an empty list it returns 0 and the indexing throws, so
                    // Minion needs at least one entry.
                    var randNr = Random.Range(0, Minion.Count);
                    StartCoroutine(SpawnRoutine(Minion[randNr]));
                }
            }
            
        }

        /// <summary>
        /// Walks up from the source entity's parent, not from the entity itself, and returns the
        /// nearest ancestor that has a DorvinoRoom, or null if none does.
        /// </summary>
        private DorvinoRoom GetCurrentRoom() {
            Transform parent = sourceEntity.transform.parent;
            while (parent != null) {
                DorvinoRoom roomTyle = parent.GetComponent<DorvinoRoom>();

                if (roomTyle) {
                    return roomTyle;
                }

                parent = parent.parent;
            }

            return null;
        }

        /// <summary>
        /// Runs as a coroutine on this component, so the 0.3 second wait only happens when Vfx is
        /// set; the effect and the minion both appear at the room's position, not at the boss.
        /// </summary>
        private IEnumerator SpawnRoutine(GameObject enemy) {
            if (Vfx) {
                var vfxGO = Vfx.Spawn();
                vfxGO.transform.position = currentRoom.transform.position;
                yield return new WaitForSeconds(0.3f);
            }
            var minion = GameObject.Instantiate(enemy, currentRoom.transform.position, Quaternion.identity);

            // Assumes the source entity carries a BigBearBehaviour that keeps track of spawned
            // minions.
            var bigBearBehaviour = sourceEntity.GetComponent<BigBearBehaviour>();
            bigBearBehaviour.AddMinion(minion);
            // Keeps the minion under the same parent as the boss, so a room lookup like
            // GetCurrentRoom from the minion climbs the same chain.
            minion.transform.SetParent(sourceEntity.transform.parent);
            var minionEntityDeath = minion.GetComponent<EntityDeath>();
            if (minionEntityDeath) {
                // Summoned minions give no XP and drop nothing when they die.
                minionEntityDeath.AwardXP = false;
                minionEntityDeath.DropLoot = null;
            }

            // A Lifetime of 0 or less leaves any KillAfterTime duration as the prefab set it.
            if (Lifetime > 0) {
                var killOverTime = minion.GetComponent<KillAfterTime>();
                if (killOverTime) {
                    killOverTime.Duration = Lifetime;
                }
            }

            if (FriendlyBuff) {
                var minionBuffHolder = minion.GetComponent<buffs.BuffHolder>();
                // The callback customizes the new buff instance: the boss becomes its Leader and
                // its Lifetime copies Lifetime, even when that is 0 or below.
                minionBuffHolder.AddAndCustomizeBuff(FriendlyBuff, (buff) => {
                    var fb = buff.GetComponent<buffs.passives.FriendlyBuff>();
                    fb.Leader = this.sourceEntity;
                    buff.Lifetime = Lifetime;

                });
            }
            
        }
    }

    /// <summary>
    /// Acts on the current game's player inventory directly, not on the move's target.
    /// </summary>
    public class CM_BreakWeapons : CombatMoveScript {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimantionEvent;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam) {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (eventName == AnimantionEvent) {
                BreakWeapons();
            }
        }

        void BreakWeapons() {
            var inventory = DorvinoGame.CurrentGame.Player.Inventory;
            var hammer = inventory.EquippedHammer;
            var tool = inventory.EquippedTool;
            // Each slot is tried on its own; an empty slot is skipped, and whether a weapon
            // actually breaks is decided by TryBreakWeapon.
            if (hammer != null) {
                Globals.Instance.GameActions.TryBreakWeapon(this.sourceEntity, hammer.Data);
            }
            if (tool != null) {
                Globals.Instance.GameActions.TryBreakWeapon(this.sourceEntity, tool.Data);
            }
        }
    }
}
