/*
 * Charm that applies one buff while held. OnApply adds buffToApply to the target's BuffHolder and
 * OnRemove removes it by id; each does nothing if the entity has no BuffHolder or no buff is set.
 * The three context-menu actions act on player 0 through GameActions: they add the charm as a perk
 * or as a blessing by its asset-name Id, or remove both the perk and the buff.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.utils;

namespace dorvino.code.game.scriptableobjects
{
    [CreateAssetMenu(
    menuName = "Dorvino/Charms/PersonalCharm Definition"
    )]
    public class PersonalCharmDefinition : CharmDefinition
    {
        public string RequiredWorldFlag;
        public string RequiredPerk;
        public bool SingleInstance;
        public Sprite CardThumbnail;

        public Buff buffToApply;

        [ContextMenu("Debug: Add Perk To Player")]

        public void AddToPlayer()
        {
            Entity player = Globals.Instance.CurentGameState.GetPlayer(0).Entity;
            Globals.Instance.GameActions.AddPerk(player, Id);
        }

        [ContextMenu("Debug: Add Blessing To Player")]

        public void AddToPlayerB()
        {
            Entity player = Globals.Instance.CurentGameState.GetPlayer(0).Entity;
            Globals.Instance.GameActions.AddBlessing(player, Id);
        }

        [ContextMenu("Debug: Remove from Player")]

        public void RemoveFromPlayer()
        {
            Entity player = Globals.Instance.CurentGameState.GetPlayer(0).Entity;
            Globals.Instance.GameActions.RemovePerk(player, Id);
            Globals.Instance.GameActions.RemoveBuff(player, buffToApply.Id);
        }

        public void OnApply(Entity targetEntity)
        {
            var buffs = targetEntity.GetComponent<BuffHolder>();

            // Unity's bool conversion also treats destroyed components and assets as missing, so
            // this check covers them as well as nulls.
            if (buffs && buffToApply)
            {
                buffs.AddBuff(buffToApply);
            }
        }

        public void OnRemove(Entity targetEntity)
        {
            var buffs = targetEntity.GetComponent<BuffHolder>();

            if (buffs && buffToApply)
            {
                buffs.RemoveBuff(buffToApply.Id);
            }
        }
    }
}
