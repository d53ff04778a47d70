/*
 * Builds a cell grid of the generated map and fills the space around rooms and roads with border
 * boxes, spread over many calls. Execute does one small unit of work per call and returns false
 * until the whole job is finished. The stages run in a fixed order: grid creation, one room per
 * call, one road per call, nine marker-spreading passes, box fitting, box instantiation and a
 * minimap event. The grid is also stored in state.grid, and tempGrid is a scratch copy used only
 * while spreading.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.map_generation
{
	public class MapGenInstantiateBordersCommand : IMapGenCommand {
		private const uint GenerateMinimapEventId = DorvinoEvents.GenerateMinimap;

		/// <summary>
		/// The same object as state.grid once Init has run. A null value tells Execute that the
		/// grid still has to be created.
		/// </summary>
		private MapGridData grid;
		/// <summary>
		/// Write buffer for SpreadMarkers, so that each pass reads an unchanged grid. Without it,
		/// cells marked early in a pass would spread again within that same pass.
		/// </summary>
		private MapGridData tempGrid;
		/// <summary>
		/// Stage progress counters that persist across Execute calls. Each counter advances by one
		/// per call until its stage is exhausted.
		/// </summary>
		private int roomIndex;
        private int roadIndex;
        private int markerSpread;
        /// <summary>
        /// Created on the first box-fitting call. Null means that fitting has not started yet.
        /// </summary>
        private MapGridSolver solver;
		private Transform rootTransform;
		public MapGenInstantiateBordersCommand(Transform root)
		{
			rootTransform = root;
		}

		/// <summary>
		/// Takes several calls. The first call creates the solver and gathers the fillable cells.
		/// Each later call runs GenerateBlocks(250) and returns false while cells remain. Once none
		/// remain, it computes additional tags and returns true.
		/// </summary>
		private bool ExecuteBoxFitting(MapGenStateData state, MapGenInputData input)
		{
            if(solver == null)
            {
                solver = new MapGridSolver(grid);
                solver.ResolveMapCells(input.mapData.Metrics.BorderFillRate);
                solver.GatherFillableCells();
                return false;
            }

            while(solver.CellsToFill.Count > 0)
            {
                solver.GenerateBlocks(250);
                return false;
            }

            solver.ComputeAdditionalTags();

            return true;
        }
        

		private void Init(MapGenStateData state)
		{
			Vector3 size = state.mapBoundingBox.size;

			// Grid dimensions are the bounding-box size rounded to whole numbers. For example, a
			// 40.4 by 19.6 box gives a 40 by 20 grid.
			var sizeX = Mathf.RoundToInt(size.x);
            var sizeY = Mathf.RoundToInt(size.y);
			state.grid = new MapGridData(sizeX, sizeY);
            grid = state.grid;

            tempGrid = new MapGridData(sizeX, sizeY);
		}

		private void MarkRoom(MapGenStateData state, int roomIndex)
		{
			SpawnedRoom spawnedRoom = state.spawnedRooms[roomIndex];
			Bounds bounds = MapGenHelpers.GetRoomBounds(spawnedRoom.Room, spawnedRoom.Position);

			int gridPosX, gridPosY;
			MapGridHelpers.WorldToGrid(state.mapBoundingBox, bounds.min, out gridPosX, out gridPosY);


			// Later checks take precedence. A room that is both interior and keep-floor-clean is
			// filled as WalkableClean.
			MapCellType typeToFill = MapCellType.Walkable;
            if (spawnedRoom.Room.IsInterior)
            {
                typeToFill = MapCellType.Interior;
            }
			if (spawnedRoom.Room.KeepFloorClean)
			{
				typeToFill = MapCellType.WalkableClean;
			}

			// A room with its own grid data is merged from that data. Otherwise a plain rectangle
			// of the room's size, truncated to whole cells, is filled.
			if (spawnedRoom.Room.GridData != null)
            {
                grid.Merge(spawnedRoom.Room.GridData, gridPosX, gridPosY, typeToFill);
            }
			else
            {
				grid.MergeEmpty((int)spawnedRoom.Room.Size.x, (int)spawnedRoom.Room.Size.y, gridPosX, gridPosY, typeToFill);
			}
		}

        private void MarkRoad(MapGenStateData state, MapGenInputData input, int roadIndex)
        {
            SpawnedRoad spawnedRoad = state.spawnedRoads[roadIndex];

            // Half the road width. Cells closer than this to the road segment become walkable, so
            // the walkable band is RoadWidth wide in total.
            float roadLength = input.mapData.Metrics.RoadWidth * 0.5f;

            Bounds bounds = new Bounds();
            bounds.Encapsulate(spawnedRoad.Start);
            bounds.Encapsulate(spawnedRoad.End);
            bounds.Expand(input.mapData.Metrics.RoadWidth);

            int gridPosX, gridPosY;
            MapGridHelpers.WorldToGrid(state.mapBoundingBox, bounds.min, out gridPosX, out gridPosY);

            int gridPosX2, gridPosY2;
            MapGridHelpers.WorldToGrid(state.mapBoundingBox, bounds.max, out gridPosX2, out gridPosY2);

            // The scan area is the segment's bounds grown by the road width, then widened by 4
            // cells on each side and clamped to the grid. The upper limits are exclusive, so they
            // clamp to SizeX and SizeY.
            gridPosX = Mathf.Max(gridPosX - 4, 0);
            gridPosY = Mathf.Max(gridPosY - 4, 0);
            gridPosX2 = Mathf.Min(gridPosX2 + 4, grid.SizeX);
            gridPosY2 = Mathf.Min(gridPosY2 + 4, grid.SizeY);

            for (int xi = gridPosX; xi < gridPosX2; xi++)
            {
                for (int yi = gridPosY; yi < gridPosY2; yi++)
                {
                    float distance = dorvino.code.game.utils.DorvinoMath.DistancePointToLineSegment(MapGridHelpers.GridToWorld(state.mapBoundingBox, xi, yi), spawnedRoad.Start, spawnedRoad.End);

                    if (distance < roadLength)
                    {
                        // Overwrites whatever the cell held, including room markings, so roads cut
                        // through earlier room cells.
                        grid[xi, yi] = MapCellType.Walkable;
                    }
                }
            }
        }

		private void TryToExtend(MapGridData source, MapGridData destination, int i, int j, MapCellType previousValue, MapCellType newValue)
		{
			if (AnyNeighbourhasValue(source, i, j, previousValue))
			{
				destination[i, j] = newValue;
			}
		}

		/// <summary>
		/// Checks the 3 by 3 block around (x, y), including the cell itself. Coordinates are
		/// clamped, so at the grid edge the edge cell is tested again instead of reading out of
		/// range.
		/// </summary>
		private bool AnyNeighbourhasValue(MapGridData grid, int x, int y, MapCellType value)
		{
			for (int i = -1; i <= 1; ++i)
			{
				for (int j = -1; j <= 1; ++j)
				{
					int clampedX = Mathf.Clamp(x + i, 0, grid.SizeX - 1);
					int clampedY = Mathf.Clamp(y + j, 0, grid.SizeY - 1);
					if (grid[clampedX, clampedY] == value)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Each pass changes only Empty cells that touch a given marker, which grows bands one cell
		/// per pass. Over passes 0 to 8, ring 1 around every marked cell becomes BorderSpread, ring
		/// 2 BorderSpread, ring 3 BorderSpreadMustFill, ring 4 BorderSpread and rings 5 to 9
		/// BorderSpread. Interior also grows during passes 0 to 2.
		/// </summary>
		private void SpreadMarkers(int spread)
		{
			tempGrid.Reset();
			for (int i = 0; i < grid.SizeX; i++)
			{
				for (int j = 0; j < grid.SizeY; j++)
				{
					tempGrid[i, j] = grid[i, j];

					// Non-empty cells are copied through unchanged, so no pass ever overwrites an
					// earlier mark.
					if (grid[i, j] != MapCellType.Empty)
					{
						continue;
					}
					if (spread == 0) // first spread should replace all other markers
					{

						TryToExtend(grid, tempGrid, i, j, MapCellType.Walkable, MapCellType.BorderSpread);
						TryToExtend(grid, tempGrid, i, j, MapCellType.WalkableClean, MapCellType.BorderSpread);
						TryToExtend(grid, tempGrid, i, j, MapCellType.Border, MapCellType.BorderSpread);
						TryToExtend(grid, tempGrid, i, j, MapCellType.Wall, MapCellType.BorderSpread);
						TryToExtend(grid, tempGrid, i, j, MapCellType.Wall_50, MapCellType.BorderSpread);
						TryToExtend(grid, tempGrid, i, j, MapCellType.Hole, MapCellType.BorderSpread);
						TryToExtend(grid, tempGrid, i, j, MapCellType.Hole_50, MapCellType.BorderSpread);
						TryToExtend(grid, tempGrid, i, j, MapCellType.Spike, MapCellType.BorderSpread);
						TryToExtend(grid, tempGrid, i, j, MapCellType.Spike_50, MapCellType.BorderSpread);
					}
					if (spread < 2)
					{
						TryToExtend(grid, tempGrid, i, j, MapCellType.BorderSpread, MapCellType.BorderSpread);
					}
					if (spread == 2) // third spread should turn all border markers into must fill
					{
						TryToExtend(grid, tempGrid, i, j, MapCellType.BorderSpread, MapCellType.BorderSpreadMustFill);
					}
					if (spread == 3) // fourth spread should replace all must fill border markers with normal markers
					{
						TryToExtend(grid, tempGrid, i, j, MapCellType.BorderSpreadMustFill, MapCellType.BorderSpread);
					}
					if (spread > 3)
					{
						TryToExtend(grid, tempGrid, i, j, MapCellType.BorderSpread, MapCellType.BorderSpread);
					}

					// This check runs last, so an empty cell next to both Interior and
					// BorderSpread in passes 0 to 2 ends up as Interior.
					if (spread < 3)
					{
						TryToExtend(grid, tempGrid, i, j, MapCellType.Interior, MapCellType.Interior);
					}
				}
			}

			// Writing back only after the full scan keeps a pass from feeding into itself.
			grid.CopyFrom(tempGrid);
		}

		/// <summary>
		/// Completes only when solver.Boxes is empty. Each call hands the current list to
		/// CreateBoxObjects and returns false.
		/// </summary>
		private bool InstantiateBoxes(MapGenStateData state, MapGenInputData input)
		{
            while (solver.Boxes.Count > 0)
            {
                MapObjects.CreateBoxObjects(input.environmentLibrary, rootTransform, state.mapBoundingBox, solver.Boxes);
                return false;
            }

            return true;
		}

		/// <summary>
		/// The caller must keep calling until this returns true. Rooms are marked before roads and
		/// both before spreading, so the border bands surround every walkable area.
		/// </summary>
		public bool Execute(MapGenStateData state, MapGenInputData input)
		{
			//grid init
			if (grid == null)
			{
				Init(state);
				return false;
			}

			//mark rooms
			if (roomIndex < state.spawnedRooms.Count)
			{
				// Firstly, let's fill the grid with rooms
				MarkRoom(state, roomIndex);
				roomIndex++;
				return false;
			}

            //mark roads
            if (roadIndex < state.spawnedRoads.Count)
            {
                // Then fill the grid with roads
                MarkRoad(state, input, roadIndex);
                roadIndex++;
                return false;
            }

			// spread markers to create border fill cells
            if (markerSpread < 9)
            {
				SpreadMarkers(markerSpread);
				markerSpread++;
				return false;
			}

			// Let's solve grid configuration
			if (!ExecuteBoxFitting(state, input))
			{
				return false;
			}

			if (!InstantiateBoxes(state, input))
			{
				return false;
			}

            // Sends the finished grid and map bounds for the minimap. This is skipped when there
            // is no Globals instance or the map disables its minimap.
            if (utils.Globals.Instance != null && input.mapData.DisableMinimap == false)
            {
                Globals.Instance.Events.PostPersistentEvent(GenerateMinimapEventId, new engine.GenerateMinimapEventArgs()
                {
                    MinimapGridData = grid,
                    MapBounds = state.mapBoundingBox,
                    RegionTag = input.mapData.EnvironmentTag.ToString()
                });
            }

			// memory cleanup
			grid = null;
			tempGrid = null;
			return true;
		}

		/// <summary>
		/// Exits are always drawn. The grid and the boxes are drawn only while they exist.
		/// </summary>
		public void Visualize(MapGenStateData state, MapGenInputData input)
		{
			foreach (MapGenRoomExit exit in state.availableExits)
			{
				MapGeneratorDebug.DrawExit(exit, Color.magenta);
			}

			if (grid == null)
			{
				return;
			}

			MapGridHelpers.DrawGrid(state.mapBoundingBox, grid, false, false, false);

            if(solver != null)
                MapGridHelpers.DrawBoxes(state.mapBoundingBox, solver.Boxes);
		}
	}
}
