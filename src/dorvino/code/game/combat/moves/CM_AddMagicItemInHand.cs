/*
 * Combat move script that changes what the character's Spine skeleton shows in hand. On start, the
 * hammer slot gets the "missing_hammer" attachment and the magic item slot gets the equipped
 * item's sprite. On end or cancel, the equipped hammer's attachment is restored and the item slot
 * gets "missing_magic_item". The skeleton comes from the source entity's AnimationPlayback and the
 * equipment from the current game's player inventory.
 */
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;
using Spine.Unity;
using Spine;

namespace dorvino.code.game.combat.moves
{
    class CM_AddMagicItemInHand : CombatMoveScript
    {
        private SkeletonAnimation GetSkeleton()
        {
            var animPlayback = sourceEntity.GetComponent<AnimationPlayback>();
            return animPlayback.CurrentSkeleton;
        }
        /// <summary>
        /// Attachments are chosen by name, so each slot and attachment name used here must exist on
        /// the current skeleton.
        /// </summary>
        void SetAttachment(string slotName, string attachmentName)
        {
            var skeleton = GetSkeleton();
            skeleton.skeleton.SetAttachment(slotName, attachmentName);
        }

        private void RemoveItemFromHand()
        {
            SetAttachment("magic_item_in_hand", "missing_magic_item");
        }

        private void AddItemToHand()
        {
            var inventory = DorvinoGame.CurrentGame.Player.Inventory;
            var slotName = "magic_item_in_hand";
            // The item is looked up by the inventory's equipped id, and its attachment is named
            // after its sprite.
            var magicItem = Globals.Content.Items.GetById(inventory.EquippedMagicItem);
            AddSpriteToSkeleton(slotName, magicItem.SpineSprite);
            SetAttachment(slotName, magicItem.SpineSprite.name);
        }


        private void RemoveHammerFromHand()
        {
            SetAttachment("zaldezo_hammer", "missing_hammer");
        }

        void AddSpriteToSkeleton(string slot, Sprite sprite)
        {
            throw new System.Exception("Mira: fix spine sprite replacement here");
        }

        void AddHammerInHand()
        {
            var equipedHammer = GetEquippedHammer();
            // Expects the skeleton to have a hammer attachment named after the equipped hammer's
            // sprite.
            SetAttachment("zaldezo_hammer", equipedHammer.SpineSprite.name);
        }

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            RemoveHammerFromHand();
            AddItemToHand();
        }
        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();
            AddHammerInHand();
            RemoveItemFromHand();
        }
        /// <summary>
        /// A cancel restores the same state as a normal end, so the hammer returns however the move
        /// stops.
        /// </summary>
        public override void OnCanceled()
        {
            base.OnCanceled();
            AddHammerInHand();
            RemoveItemFromHand();
        }

        Weapon GetEquippedHammer()
        {
            var inventory = DorvinoGame.CurrentGame.Player.Inventory;
            return inventory.EquippedHammer;
        }
    }
}
