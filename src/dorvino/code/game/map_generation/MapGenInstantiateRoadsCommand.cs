/*
 * A map generation step that dresses each spawned road with randomly chosen patch prefabs. The
 * first call creates a "roads" parent and gathers the critical and side patch lists from the
 * environment library. Each later call builds one road, and the step returns true once every road
 * is done. Patches are spread along the road and along short stretches reaching back toward the
 * rooms it links.
 */
using UnityEngine;
using dorvino.code.game.content;
using dorvino.code.game.utils;
using System.Collections.Generic;


namespace dorvino.code.game.map_generation
{
    public class MapGenInstantiateRoadsCommand : IMapGenCommand
    {
        private int roadIndex;
        private Transform rootTransform;
        private GameObject roadsRoot;

        //Assets init
        private List<DorvinoContent> roads_critical;
        private List<DorvinoContent> roads_side;

        public MapGenInstantiateRoadsCommand(Transform root)
        {
            rootTransform = root;
        }

        public bool Execute(MapGenStateData state, MapGenInputData input)
        {
            // roadsRoot doubles as the setup flag. This call performs setup only and returns
            // false.
            if (roadsRoot == null)
            {
                roadsRoot = new GameObject("roads");
                roadsRoot.transform.SetParent(rootTransform);

                LoadRoadAssets(input);

                return false;
            }

            //Road instantiating - one per step

            if (roadIndex < state.spawnedRoads.Count)
            {
                CreateRoad(state, input, roadIndex);

                ++roadIndex;

                return false;
            }

            return true;
        }

        //ASSETS

        void LoadRoadAssets(MapGenInputData input)
        {
            roads_critical = roads_critical ?? new List<DorvinoContent>();
            roads_side = roads_side ?? new List<DorvinoContent>();

            roads_critical.Clear();
            roads_side.Clear();

            //Load Road Assets, Critical and Non Critical
            input.environmentLibrary.GetAssetsList(roads_critical, "road_patch_critical");
            input.environmentLibrary.GetAssetsList(roads_side, "road_patch_side");
        }

        public void Visualize(MapGenStateData state, MapGenInputData input) { }

        DorvinoContent SelectRandomlyFrom(List<DorvinoContent> list)
        {
            if(list.Count == 0)
                return null;

            // Unity's integer Random.Range excludes the maximum, so the index stays within 0 to
            // Count - 1. An empty list returns null before this point.
            int rndIndex = Random.Range(0, list.Count);

            return list[rndIndex];
        }

        /// <summary>
        /// Steps from start toward end by RoadPatchesSpacing and places one patch per step, offset
        /// randomly by up to RoadRandomness. Because l is measured after each step, a distance of 5
        /// with spacing 2 places patches at 2, 4 and 6. A zero distance places none.
        /// </summary>
        void FillWithPatches(Vector2 start, Vector2 end, Transform parent, List<DorvinoContent> patches, MapMetrics metrics, float startDensity, float endDensity)
        {
            if(patches == null || patches.Count == 0)
                return;

            float distance = Vector2.Distance(start, end);

            Vector2 dir = (end-start).normalized;

            float l = 0;
            Vector2 currentStep = start;

            while(l < distance)
            {
                DorvinoContent patch = SelectRandomlyFrom(patches);

                //Density lerp
                float tt = l / distance;

                tt = Mathf.Pow(tt, 2);

                currentStep += (dir * metrics.RoadPatchesSpacing);
                l = Vector2.Distance(currentStep, start);

                Vector2 patchPosition = currentStep + (Random.insideUnitCircle * metrics.RoadRandomness);

                if(patch != null)
                    patch.LoadTemplateAsync( (patchGO) => { 
                        var go = patchGO.Spawn(parent);
                        go.transform.position = patchPosition;
                    });
            }
        }

        public void CreateRoad(MapGenStateData state, MapGenInputData input, int roadIndex)
        {
            MapMetrics metrics = input.mapData.Metrics;

            SpawnedRoad road = state.spawnedRoads[roadIndex];

            Vector2 roadDir = (road.End - road.Start).normalized;
            Vector2 roadCenter = (road.Start + road.End) * 0.5f;

            //Create a GO for all patches, as this is a covered VO (Vertical Ordering)
            var roadPatchesGO = new GameObject("road_" + roadIndex);
            roadPatchesGO.transform.position = roadCenter;
            // worldPositionStays is true, so the group stays at the road's centre in world space.
            roadPatchesGO.transform.SetParent(roadsRoot.transform, true);

            //Go back a bit so it is guaranteed no visible clipping of the same patches is gonna take place
            var startDiff = road.StartRoomCenter - road.Start;
            // Extends back toward the start room's centre by RoadEdgeThickness, but never past the
            // centre. For example, a thickness of 1.5 with the centre 1 unit away stops at the
            // centre.
            Vector2 firstFillablePoint = road.Start + startDiff.normalized * Mathf.Min(metrics.RoadEdgeThickness, startDiff.magnitude);

            var endDiff = road.EndRoomCenter - road.End;
            Vector2 secondFillablePoint = road.End + endDiff.normalized * Mathf.Min(metrics.RoadEdgeThickness, endDiff.magnitude);


            // Critical-path roads use the critical patch list. All other roads use the side list.
            var patchesList = road.IsOnCriticalPath ?  roads_critical :roads_side;

            FillWithPatches(road.Start, road.End, roadPatchesGO.transform, patchesList, metrics, 1, 1);
            // These two extra fills run from the extended points back to the road ends, covering
            // the stretch between the road and each room.
            FillWithPatches(firstFillablePoint, road.Start, roadPatchesGO.transform, patchesList, metrics, 0.5f, 1);
            FillWithPatches(secondFillablePoint, road.End, roadPatchesGO.transform, patchesList, metrics, 0.5f, 1);
            
        }
    }
}
