/*
 * Declares a behaviour type that adds no members of its own to its base.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours {
    internal class DorvinoHutExterior : DorvinoBehaviour {
    }
}
