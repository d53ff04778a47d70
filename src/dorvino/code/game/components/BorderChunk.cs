/*
 * Adds nothing to DorvinoComponent; attaching it only tags an object by its type.
 */
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.map_generation;

namespace dorvino.code.game.components
{
    class BorderChunk : DorvinoComponent
    {
    }
}
