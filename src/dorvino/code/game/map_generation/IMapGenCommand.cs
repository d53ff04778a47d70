/*
 * Contract for one map generation step, run or visualized against generator state and input.
 */
using UnityEngine;

namespace dorvino.code.game.map_generation {
public interface IMapGenCommand {
    public bool Execute(MapGenStateData state, MapGenInputData input);
    
    public void Visualize(MapGenStateData state, MapGenInputData input);
}

}
