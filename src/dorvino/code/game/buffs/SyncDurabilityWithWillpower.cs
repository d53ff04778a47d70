/*
 * Ties the equipped hammer's durability to the character's willpower. Durability is set to
 * StartingDurability times WillpowerRatio on apply, and again on Update whenever the ratio differs
 * from the last one recorded. Each primary weapon hit spends one willpower through
 * RecoverWillpower(-1), then records the current durability and ratio as the last synced values.
 * The CharacterStats cached in OnApply is used by both event paths, so OnApply must run first.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;
using Weapon = dorvino.code.game.user_data.Weapon;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff -Sync Durability With Willpower")]
    class SyncDurabilityWithWillpower : BuffEffect
    {
        CharacterStats charStats;

        /// <summary>
        /// lastDurability and lastHPRatio hold the values at the last sync. Update compares only
        /// the ratio to decide whether to rewrite durability.
        /// </summary>
        float lastDurability;
        float lastHPRatio;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            charStats = buffTarget.GetComponent<CharacterStats>();

            user_data.DorvinoGameState gameState = DorvinoGame.CurrentGame;



#pragma warning disable CS0618 // Type or member is obsolete
            Weapon hammer = gameState.Player.Inventory.EquippedHammer;
#pragma warning restore CS0618 // Type or member is obsolete
            // For example, StartingDurability 100 at WillpowerRatio 0.75 gives durability 75.
            hammer.Data.Durability = hammer.Data.StartingDurability * charStats.WillpowerRatio;
            lastDurability = hammer.Data.Durability;
            lastHPRatio = charStats.WillpowerRatio;

        }


        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);

        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch(eventId)
            {
                case BuffEvent.Update:
                    user_data.DorvinoGameState gameState = DorvinoGame.CurrentGame;
#pragma warning disable CS0618 // Type or member is obsolete
                    Weapon hammer = gameState.Player.Inventory.EquippedHammer;
#pragma warning restore CS0618 // Type or member is obsolete
                    if (lastHPRatio != charStats.WillpowerRatio)
                    {
                        hammer.Data.Durability = hammer.Data.StartingDurability * charStats.WillpowerRatio;
                        lastDurability = hammer.Data.Durability;
                        lastHPRatio = charStats.WillpowerRatio;
                    }
                    break;
                case BuffEvent.HasHitOther:

                    // Only hits on an actual target, with hit results from the primary weapon,
                    // cost willpower; other hits break out with no change.
                    if (other == null || hitResults == null || hitResults.WeaponType != WeaponType.Primary)
                        break;

                    user_data.DorvinoGameState game = DorvinoGame.CurrentGame;

#pragma warning disable CS0618 // Type or member is obsolete
                    var eqHammer = game.Player.Inventory.EquippedHammer;
#pragma warning restore CS0618 // Type or member is obsolete
                    // A negative recovery drains one point of willpower. The last durability and
                    // ratio are then taken from the current state.
                    charStats.RecoverWillpower(-1f);
                    lastDurability = eqHammer.Data.Durability;
                    lastHPRatio = charStats.WillpowerRatio;

                    break;

            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
