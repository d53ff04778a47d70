/*
 * When consumed, applies BuffToAdd to the target through GameActions.AddBuff; nothing happens when
 * no buff is assigned.
 */
using dorvino.code.game.buffs;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.items
{
    public class AddBuffOnConsume : ItemEffect
    {
        public Buff BuffToAdd;
        public override void OnConsumed(Entity targetEntity)
        {
            if (BuffToAdd)
            {
                Globals.Instance.GameActions.AddBuff(targetEntity, BuffToAdd);
            }
        }
    }
}
