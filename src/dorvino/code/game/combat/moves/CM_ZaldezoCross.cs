/*
 * Player cross move working on the equipped tool's ForgedEnhancements list of enhancement names.
 * At start it records the tool and, if the player owns the DropGoldCharmID perk, adds the
 * gold-drop enhancement's name. On cancel or end it removes the names of StandardEnhancement,
 * PersonalityRelatedEnhancement_1 and, when the perk is owned, the gold-drop enhancement.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_ZaldezoCross : CombatMoveScript
    {
        Weapon secondaryWeapon;        

        [Header("Persoanlity related enhancements")]
        public EnhancementDefinition StandardEnhancement;
        public EnhancementDefinition PersonalityRelatedEnhancement_1;

        [Header("Charm related enhancements")]
        public string DropGoldCharmID = "personality_selfish_enemies_cross_drop_more_gold";
        public EnhancementDefinition DropGoldCharmEnhancement;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            secondaryWeapon = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            
            // The gold-drop enhancement is added by name, and only when the charm perk is owned.
            if (DorvinoGame.CurrentGame.Player.Charms.HasPerk(DropGoldCharmID))
                secondaryWeapon.Data.ForgedEnhancements.Add(DropGoldCharmEnhancement.name);
        }

        public override void OnCanceled()
        {
            // Cancel and end run the same removals; the perk check below matches the condition
            // under which the gold name was added at start.
            if (StandardEnhancement)
                secondaryWeapon.Data.ForgedEnhancements.Remove(StandardEnhancement.name);

            if (PersonalityRelatedEnhancement_1)
                secondaryWeapon.Data.ForgedEnhancements.Remove(PersonalityRelatedEnhancement_1.name);

            if (DorvinoGame.CurrentGame.Player.Charms.HasPerk(DropGoldCharmID) && DropGoldCharmEnhancement != null)
                secondaryWeapon.Data.ForgedEnhancements.Remove(DropGoldCharmEnhancement.name);
        }

        public override void OnCombatMoveEnd()
        {
            if (StandardEnhancement)
                secondaryWeapon.Data.ForgedEnhancements.Remove(StandardEnhancement.name);

            if (PersonalityRelatedEnhancement_1)
                secondaryWeapon.Data.ForgedEnhancements.Remove(PersonalityRelatedEnhancement_1.name);

            if (DorvinoGame.CurrentGame.Player.Charms.HasPerk(DropGoldCharmID) && DropGoldCharmEnhancement != null)
                secondaryWeapon.Data.ForgedEnhancements.Remove(DropGoldCharmEnhancement.name);
        }
    }
}
