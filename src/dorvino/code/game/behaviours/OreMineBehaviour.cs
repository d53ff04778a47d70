/*
 * Lets the player mine an ore node. On interaction, if a pickaxe is equipped or one in the tools
 * can be equipped, PlayerMoveAndLock puts the player into dialogue mode. When its setup finishes,
 * StartMining runs the ZaldezoMineOre combat move aimed at this entity. When OreMined arrives, the
 * node spawns a puff and loot, returns the player to world mode, deactivates its player detection
 * and re-equips any tool swapped out earlier. Without a pickaxe, the prompt returns after a delay.
 */
using System.Collections;
using dorvino.code.engine;
using UnityEngine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using dorvino.code.game.combat.moves;
using dorvino.code.game.user_data;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.items;

namespace dorvino.code.game.behaviours {
    public class OreMineBehaviour : DorvinoBehaviour {
        public GameObject VFXPuff;

        public LootDropConfig Loot;
        public PlayerMoveAndLock PlayerMoveAndLock;
        public GameObject PlayerDetectionGO;

        public InteractionPrompt InteractionPrompt;
        public float TimeBetweenInteractions = 2.5f;

        private bool oreMined = false;

        /// <summary>
        /// Set only when EquipPickaxeIfAvailable swaps tools; it holds whatever was equipped
        /// before, possibly null, for OreMinedHandler to re-equip.
        /// </summary>
        private Weapon previouseEquipedTool;
        private Entity zaldezoEntity;
        

        public override void GetReferences()
        {
            base.GetReferences();

            // Paired with the unsubscription in OnDestroy; mining starts from this event rather
            // than directly on interaction, so it follows the dialogue-mode setup begun in
            // OnInteractedWith.
            PlayerMoveAndLock.OnFinishedSetupEvent += StartMining;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            PlayerMoveAndLock.OnFinishedSetupEvent -= StartMining;
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId) {
                case DorvinoEvents.OreMined:
                    OreMinedHandler(eventArgs);
                    break;

                case DorvinoEvents.InteractedWith:
                    OnInteractedWith(eventArgs);
                    break;
            }
        }

        private void OreMinedHandler(DorvinoEventArgs eventArgs) {
            VFXPuff.Spawn(transform.position);
            Loot.DropItems(transform.position, null);
            PlayerMoveAndLock.TransitionToWorldMode();

            // Deactivates the detection object; the previous tool is restored only if an
            // auto-equip saved one.
            PlayerDetectionGO.SetActive(false);
            if (previouseEquipedTool != null) {
                DorvinoGame.CurrentGame.Player.Inventory.EquipWeapon(zaldezoEntity, previouseEquipedTool);
            }
        }

        private void OnInteractedWith(DorvinoEventArgs eventArgs) {
            InteractedWithEventArgs args = eventArgs as InteractedWithEventArgs;
            zaldezoEntity = args.SourceEntity;
            Weapon equippedTool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            // The exact id tool_pickaxe counts as already equipped and skips the second check;
            // otherwise the first tool whose id contains pickaxe is equipped.
            if ((equippedTool != null && equippedTool.Data.WeaponId == "tool_pickaxe") || EquipPickaxeIfAvailable(zaldezoEntity)) {
                PlayerMoveAndLock.TransitionToDialogueMode(args.SourceEntity, null);
            } else {
                // Without a pickaxe the prompt comes back after TimeBetweenInteractions seconds,
                // and a SensorEnter naming the interacting entity is posted to this entity.
                StartCoroutine(WaitForThinking());
                entity.PostSelfEvent(DorvinoEvents.SensorEnter, new SensorEventArgs {
                    Tag = entity.Tags,
                    EntityId = entity.Id,
                    OtherEntityId = args.SourceEntity.Id,
                });
            }
        }

        IEnumerator WaitForThinking() {
            yield return new WaitForSeconds(TimeBetweenInteractions);
            if (InteractionPrompt) {
                InteractionPrompt.Activate(true);
            }
        }

        private void StartMining(Entity playerEntity) {
            var ZaldezoCombatMoves = playerEntity.GetComponent<ZaldezoCombatMoves>();
            ZaldezoCombatMoves.ExecuteCombatMove("ZaldezoMineOre", "pickaxe_mine_ore", default(LayerMask), null, true, false);
            // The move just started is pointed at this ore entity as its target.
            ZaldezoCombatMoves.ActiveCombatMove.GetComponent<CM_MineOre>().TargetEntity = entity;
            
        }

        private bool EquipPickaxeIfAvailable(Entity targetEntity) {
            foreach(Weapon w in DorvinoGame.CurrentGame.Player.Inventory.Tools) {
                if (w.Data.WeaponId.Contains("pickaxe")) {
                    previouseEquipedTool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
                    DorvinoGame.CurrentGame.Player.Inventory.EquipWeapon(targetEntity, w);
                    return true;
                }
            }
            return false;
        }
    }
}
