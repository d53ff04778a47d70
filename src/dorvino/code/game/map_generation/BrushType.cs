/*
 * Brush kinds for painting map cells, with four directional Full variants.
 */
using System;

namespace dorvino.code.game.map_generation {

    [Serializable]
    public enum BrushType {
        Empty,

        Full_N,
        Full_E,
        Full_S,
        Full_W,

        Wall_50,
        
        Hole,
        Hole_50,
        
        Spike,
        Spike_50,

        Decoration,


        /// <summary>
        /// Set apart at 128, well above the others, which run from 0 to 10.
        /// </summary>
        Full = 128
    }
}
