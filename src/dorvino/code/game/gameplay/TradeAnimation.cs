/*
 * Data for one queued gift animation: the item (a null item is shown as a coin pickup), the start
 * position, the source and target entity ids, whether it has started, and whether to save the game
 * afterwards.
 */
using UnityEngine;
using dorvino.code.game.items;

namespace dorvino.code.game.gameplay
{
    public class TradeAnimation
    {
        public bool WasTriggered = false;
        public Item Item = null;
        public Vector2 Position = Vector2.zero;
        public int SourceID = 0;
        public int TargetID = 0;
        public bool ForceSavePostAnim = false;
    }
}
