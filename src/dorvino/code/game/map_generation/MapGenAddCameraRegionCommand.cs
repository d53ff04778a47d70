/*
 * A map generation step that adds one rectangular camera region covering the map's camera-region
 * bounds and finishes in a single call. The region is parented to the given root and scaled to the
 * bounds' size. It is set to change zoom, but not to apply itself on start.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.content;

namespace dorvino.code.game.map_generation
{
	public class MapGenAddCameraRegionCommand : IMapGenCommand {
		private Transform rootTransform;

		public MapGenAddCameraRegionCommand(Transform root)
		{
			this.rootTransform = root;
		}
		public bool Execute(MapGenStateData state, MapGenInputData input)
		{
			Vector3 size = state.mapCameraRegionBounds.size;
            // A zero-size bounds means no region was set up. The step then reports done without
            // creating anything.
            if (size.magnitude == 0)
            {
				return true;
			}


            GameObject cameraRegionRoot = new GameObject("dorvino_camera_region");
            cameraRegionRoot.transform.SetParent(rootTransform);

            var camRegion = cameraRegionRoot.AddComponent<utils.DorvinoCameraRegion>();
            camRegion.TriggerShape = Com.LuisPedroFonseca.ProCamera2D.TriggerShape.RECTANGLE;
            camRegion.transform.position = state.mapCameraRegionBounds.center;
			camRegion.transform.localScale = state.mapCameraRegionBounds.size;
			camRegion.SetOnStart = false;
			camRegion.ChangeZoom = true;
			// 5 is kept only when there is no Globals instance. Otherwise the tweakable camera
			// size replaces it.
			camRegion.OrthoSize = 5f;
			if (utils.Globals.Instance)
			{
				camRegion.OrthoSize = utils.Globals.Instance.GameFeelTweakables.GetCameraSize();
			}
			
			return true;
		}

		public void Visualize(MapGenStateData state, MapGenInputData input)
		{
		}
	}
}
