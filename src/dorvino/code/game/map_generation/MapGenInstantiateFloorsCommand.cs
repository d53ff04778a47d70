/*
 * A single-call map generation step that builds the floor over the whole map bounding box, padded
 * by FloorPadding, under the given root. It reports done immediately.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;

namespace dorvino.code.game.map_generation
{
	public class MapGenInstantiateFloorsCommand : IMapGenCommand {
		private Transform rootTransform;

		public MapGenInstantiateFloorsCommand(Transform root)
		{
			this.rootTransform = root;
		}
		public bool Execute(MapGenStateData state, MapGenInputData input)
		{
            MapObjects.CreateFloor(input.environmentLibrary, rootTransform, state.mapBoundingBox, state.metrics.FloorPadding);
			return true;
		}

		public void Visualize(MapGenStateData state, MapGenInputData input)
		{
		}
	}
}
