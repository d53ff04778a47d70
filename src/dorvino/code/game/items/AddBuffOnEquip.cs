/*
 * Keeps BuffToAdd active while the item is equipped. Equipping adds it to the target's BuffHolder
 * under this effect's RuntimeUniqueId, and unequipping removes every buff registered from that
 * source id.
 */
using dorvino.code.game.buffs;
using dorvino.code.engine;

namespace dorvino.code.game.items
{
    public class AddBuffOnEquip : ItemEffect
    {
        public Buff BuffToAdd;
        public override void OnEquip(Entity targetEntity)
        {
            // The target must have a BuffHolder, because it is used without a null check.
            BuffHolder buffHolder = targetEntity.GetComponent<BuffHolder>();
            if (BuffToAdd)
            {
                buffHolder.AddBuff(BuffToAdd, RuntimeUniqueId);
            }
        }
        public override void OnUnequip(Entity targetEntity)
        {
            BuffHolder buffHolder = targetEntity.GetComponent<BuffHolder>();
            if (BuffToAdd)
            {
                buffHolder.RemoveBuffsFromSource(RuntimeUniqueId);
            }
        }
    }
}
