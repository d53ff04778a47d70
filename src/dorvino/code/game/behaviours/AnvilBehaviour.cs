/*
 * Puts each anvil on the minimap. When references are gathered, it adds a marker with the anvil
 * icon if none exists. An existing marker keeps whatever icon it already has.
 */
using NodeCanvas.Framework;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours {
    class AnvilBehaviour : DorvinoBehaviour {
        public ForgeType ForgeType = ForgeType.ForgeTypeSimple;

        public override void GetReferences() {
            base.GetReferences();

            MinimapIconMarker marker = GetComponent<MinimapIconMarker>();
            if (marker == null) {
                marker = this.gameObject.AddComponent<MinimapIconMarker>();
                marker.MinimapIcon = MinimapIconType.Anvil;
            }
        }
    }
}
