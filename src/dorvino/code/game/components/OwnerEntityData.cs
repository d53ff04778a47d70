/*
 * Stores one integer entity id; nothing here resolves or validates it.
 */
using dorvino.code.engine;

namespace dorvino.code.game.components
{
    class OwnerEntityData : DorvinoComponent
    {
        public int EntityId;
    }
}
