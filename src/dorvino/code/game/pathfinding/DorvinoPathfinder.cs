/*
 * Builds and maintains A* Pathfinding Project grid graphs for generated levels. Each frame,
 * OnUpdate polls two persistent events under the "PathFinderSystem" key. On
 * LevelGenerationCompleted, every existing graph is removed, one 2D grid graph is added per
 * spawned room, sized to the room bounds plus a margin, and a single full scan runs. On
 * UpdateGridForObject, only the region inside the given collider bounds is re-evaluated. The
 * callback delegates are created in OnStart, before base.OnStart, so they exist before any update
 * polls events.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.pathfinding
{
    public class DorvinoPathfinder : DorvinoSystem
    {
        /// <summary>
        /// World size of one grid cell; a graph's width and depth in cells are the room size
        /// divided by this value.
        /// </summary>
        public float NodeSize=1;

        private DorvinoBusSystem.FrameEventCallback CreateAllGrids_cb;
        private DorvinoBusSystem.FrameEventCallback UpdateGridForObject_cb;

        protected override void OnStart()
        {
            CreateAllGrids_cb = new DorvinoBusSystem.FrameEventCallback(CreateAllGrids);
            UpdateGridForObject_cb = new DorvinoBusSystem.FrameEventCallback(UpdateGridForObject);
            base.OnStart();
        }
        protected override void OnUpdate()
        {
            Globals.Instance.Events.ProcessPersistentEvents(
                DorvinoEvents.LevelGenerationCompleted,
                "PathFinderSystem",
                CreateAllGrids_cb);


            Globals.Instance.Events.ProcessPersistentEvents(
                DorvinoEvents.UpdateGridForObject,
                "PathFinderSystem", 
                UpdateGridForObject_cb);
        }

        public void UpdateGridForObject(DorvinoEventArgs eventArgs)
        {
            // The `as` cast yields null when the event args are of another type.
            UpdateGrid(eventArgs as ObstacleColliderBoundsEventArgs);
        }
        private void CreateAllGrids(DorvinoEventArgs eventArgs)
        {
            ClearAllGraphs();
            LevelGenerationCompletedEventArgs spawnedInfo =
                eventArgs as LevelGenerationCompletedEventArgs;

            // Bounds.Expand(5) grows the total size by 5 on each axis, which is 2.5 units per
            // side; a 20×12 room becomes 25×17, giving 25×17 nodes at NodeSize 1. The scan runs
            // once, after all graphs are added, rather than once per room.
            foreach (SpawnedRoom room in spawnedInfo.SpawnedRooms)
            {
                Bounds bounds = MapGenHelpers.GetRoomBounds(room.Room, room.Position);
                bounds.Expand(5);
                CreateGraphGrid(bounds);
            }
            AstarPath.active.Scan();
        }
        private void ClearAllGraphs()
        {
            var graphs = AstarPath.active.data.graphs;
            // Removes every graph, so a new level starts with no grids left from the previous one.
            for (int i = graphs.Length - 1; i >= 0; i--)
            {
                AstarPath.active.data.RemoveGraph(graphs[i]);
            }
        }
        private void ConfigureGridSettings(GridGraph gg, DorvinoGridOptions gridOptions)
        {
            // CreateGraphGrid only ever passes OrthogonalQuad. IsometricHexa also scales width and
            // depth by 1.3 and truncates, so a width of 25 becomes 32.
            switch (gridOptions)
            {
                case DorvinoGridOptions.OrthogonalQuad:
                    gg.aspectRatio = 1;
                    gg.isometricAngle = 0;
                    // A rotation of (90,0,0) lays the grid in the XY plane that 2D colliders use.
                    gg.rotation = new Vector3(90, 0, 0);
                    gg.neighbours = Pathfinding.NumNeighbours.Four;
                    break;


                case DorvinoGridOptions.OrthogonalHexa:
                    gg.aspectRatio = 1.5f;
                    gg.isometricAngle = 0;
                    gg.rotation = new Vector3(90, 0, 0);
                    gg.neighbours = Pathfinding.NumNeighbours.Six;
                    break;


                case DorvinoGridOptions.IsometricHexa:
                    gg.aspectRatio = 1;
                    gg.width = (int)(gg.width * 1.3);
                    gg.depth = (int)(gg.depth * 1.3);

                    gg.isometricAngle = 54.74f;
                    gg.rotation = new Vector3(45, 270, 270);
                    gg.neighbours = Pathfinding.NumNeighbours.Six;
                    break;
            }

        }
        private void CreateGraphGrid(Bounds bounds)
        {
            GridGraph gg = AstarPath.active.data.AddGraph(typeof(GridGraph)) as GridGraph;

            gg.nodeSize = NodeSize;
            // The int cast truncates, so 25.7 units at NodeSize 1 give 25 nodes. Depth comes from
            // size.y because the grid lies in XY.
            gg.width = (int)(bounds.size.x / NodeSize);
            gg.depth = (int)(bounds.size.y / NodeSize);
            gg.center = bounds.center;

            ConfigureGridSettings(gg, DorvinoGridOptions.OrthogonalQuad);

            // Climb, slope and erosion are zeroed, and heightCheck is turned off below, so only
            // the collision test decides walkability.
            gg.maxClimb = 0f;
            gg.maxSlope = 0f;
            gg.erodeIterations = 0;

            // Each node is tested with a 2D circle of diameter 1 against the mask layers, and a
            // hit marks the node unwalkable.
            gg.collision = new GraphCollision
            {
                use2D = true,
                collisionCheck = true,
                type = ColliderType.Sphere,
                diameter = 1,
                collisionOffset = 0
            };

            List<string> colliders = new List<string>()
            {
                "Default","EnvironmentBox", "EnvironmentGap", "Hitable_Environment"
            };

            foreach (var col in colliders)
            {
                // Each named layer is ORed into the collision mask as one bit.
                gg.collision.mask = (int)gg.collision.mask | 1 << LayerMask.NameToLayer(col);
            }

            gg.collision.heightCheck = false;
            // Applies the computed width, depth and node size to the graph.
            gg.SetDimensions(gg.width, gg.depth, gg.nodeSize);
        }
        private void UpdateGrid(ObstacleColliderBoundsEventArgs obstacleDestroyed)
        {
            Bounds bounds = obstacleDestroyed.ColliderBounds;
            // Stretching the bounds by 1000 along Z makes the update volume reach nodes whatever
            // their Z position. updatePhysics re-runs the collision checks, so the area under a
            // removed obstacle can become walkable again.
            bounds.Expand(Vector3.forward * 1000);
            GraphUpdateObject guo = new GraphUpdateObject(bounds);
            guo.updatePhysics = true;

            AstarPath.active.UpdateGraphs(guo);
        }
    }
}
