/*
 * Stores one Entity reference in Object and has no logic.
 */
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.components
{
    class HeldObjectData : DorvinoComponent
    {
        public Entity Object;
    }
}
