/*
 * Holds one sprite reference and has no behaviour.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.ui;

namespace dorvino.code.game.components
{
    class PickableObjectData : DorvinoComponent
    {
        public Sprite Sprite;
    }
}
