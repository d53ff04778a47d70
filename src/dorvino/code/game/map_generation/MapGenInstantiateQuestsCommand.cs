/*
 * A map generation step that instantiates each spawned quest's prefab, one quest at a time, and
 * moves the quest's child rooms onto positions the generator already chose. Execute starts an
 * asynchronous template load and keeps returning false. The load callback places the quest,
 * advances questIndex and clears the loading flag, which lets the next call start the next quest.
 * Each quest room receives its quest and room ids, a combat blocker arena if its layout is not
 * interior, and environment objects in place of its placeholders.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.content;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.map_generation
{
	public class MapGenInstantiateQuestsCommand : IMapGenCommand {
		private Transform rootTransform;
		private int questIndex;
		/// <summary>
		/// Prevents a second load from starting while one is pending. During a load, Execute only
		/// returns false.
		/// </summary>
		private bool isAssetLoadingInProgress;
		/// <summary>
		/// Created on the first quest, so every quest object shares one "quests" parent under the
		/// root.
		/// </summary>
		private Transform questsRoot;

		public MapGenInstantiateQuestsCommand(Transform root)
		{
			this.rootTransform = root;
			this.questsRoot = null;
			this.isAssetLoadingInProgress = false;
		}

		private void InstantiateQuestPrefab(MapGenStateData state, QuestData questData, GameObject prefab, MapGenInputData input) {
			if (this.questsRoot == null)
			{
				GameObject questsRootGameObject = new GameObject("quests");
				questsRoot = questsRootGameObject.transform;
				questsRoot.SetParent(this.rootTransform);
			}



			// A missing template is logged and skipped. The callback still advances questIndex, so
			// generation moves on to the next quest.
			if (prefab == null)
			{
				DorvinoDebug.LogError("Quest has invalid content reference: " + questData.QuestId);
				DorvinoDebug.LogError("You might need to rebuild content");
				return;
			}
			GameObject questGameObject = GameObject.Instantiate(prefab);
			questGameObject.transform.SetParent(questsRoot);
			DorvinoQuest quest = questGameObject.GetComponent<DorvinoQuest>();

			// find rooms // This phase is only about instantiating single rooms, not room groups.
			for (int ii = 0; ii < questGameObject.transform.childCount; ii++)
			{
				Transform roomToPlace = questGameObject.transform.GetChild(ii);

				// Children are matched by id against rooms spawned earlier. A child whose id was
				// never spawned keeps its prefab position and is not processed.
				var roomId = quest.ComputeRoomId(questData.QuestId, roomToPlace.gameObject);
				if (! state.spawnedRoomsById.ContainsKey(roomId))
				{
					DorvinoDebug.LogError("Cannot find room with Id: " + roomId + " Skip placing it anywhere");
					continue;
				}
				SpawnedRoom spawnedRoom = state.spawnedRoomsById[roomId];

				roomToPlace.transform.position = spawnedRoom.Position;
				DorvinoRoom dorvinoRoom = roomToPlace.GetComponent<DorvinoRoom>();
				DorvinoRoomGroup dorvinoRoomGroup = roomToPlace.GetComponent<DorvinoRoomGroup>();
				if (dorvinoRoom != null)
				{
					ProcessQuestRoom(dorvinoRoom, quest, questData, state, input);
					// Only a direct DorvinoRoom is stored on the spawned room. Rooms inside a
					// group are processed but not stored.
					spawnedRoom.DorvinoRoom = dorvinoRoom;
				}
				if (dorvinoRoomGroup != null)
				{
					var groupRooms = dorvinoRoomGroup.GetComponentsInChildren<DorvinoRoom>();
					foreach (var child in groupRooms)
					{
						// GetComponentsInChildren also returns the group object's own DorvinoRoom,
						// which was already processed above.
						if (child == dorvinoRoom)
						{
							continue;
						}
						ProcessQuestRoom(child, quest, questData, state, input);
					}
				}
			}
		}

		private static void ProcessQuestRoom(DorvinoRoom room, DorvinoQuest quest, QuestData questData, MapGenStateData state, MapGenInputData input)
		{
			var roomId = quest.ComputeRoomId(questData.QuestId, room);
			room.SetQuestId(questData.QuestId);
			room.SetRoomId(roomId);

			var roomBounds = MapGenHelpers.GetRoomBounds(room.transform.position, room.Size, 0);

			RoomLayout roomLayout = room.GetComponent<RoomLayout>();
			if (roomLayout != null)
			{
				if (! roomLayout.IsInterior)
				{
					var prefabContent = input.environmentLibrary.GetRandomAsset("combat_blocker_arena");
					if (prefabContent == null)
					{
						DorvinoDebug.LogError("Cnnot find combat blocker arena for: " + input.mapData.EnvironmentTag.ToString());
					}
					else
					{
						// The arena is created inside a load callback, so it can appear after this
						// method returns.
						prefabContent.LoadTemplateAsync((arenaPrefab) =>
						{
							if (arenaPrefab == null)
							{
								return;
							}
	                        // Instantiate the arena and make it fit the room.
	                        var go = GameObject.Instantiate(arenaPrefab, room.transform.position, Quaternion.identity, room.transform);
							var blockerArena = go.GetComponent<CombatBlockerArena>();
							blockerArena.PreProcess(room.Size);

							// Unless colliding blockers are shown, any visual position that lands
							// on a cell other than Walkable, WalkableClean or Empty is removed.
							// For example, a visual over a Wall cell is dropped.
							if (!input.mapData.Metrics.ShowCollidingBlockers)
							{
	                            blockerArena.VisualsPositions.RemoveAll( vpos =>
								{
									int gridPosX, gridPosY;
									MapGridHelpers.WorldToGrid(state.mapBoundingBox, room.transform.position + (Vector3)vpos, out gridPosX, out gridPosY);
									MapCellType type = state.grid[gridPosX, gridPosY];
									return type != MapCellType.Walkable && type != MapCellType.Empty && type != MapCellType.WalkableClean;
								} );
							}
						} );
					}
				}

                // Create placeholder objects
                var placeholders = roomLayout.GetComponentsInChildren<MapGridPlaceholder>();
                foreach (var ph in placeholders)
                {
					// Each placeholder is replaced by an environment object under the room. Its
					// own GameObject is then destroyed, which Unity defers until the end of the
					// frame.
					MapObjects.InstantiatePlaceholder(input.environmentLibrary, room.transform, roomBounds, ph.Data, "placeholders");
					UnityEngine.Object.Destroy(ph.gameObject);
                }
            }
		}

		public bool Execute(MapGenStateData state, MapGenInputData input)
		{
			if (questIndex >= state.spawnedQuests.Count)
			{
				return true;
			}

			QuestData currentQuest = state.spawnedQuests[questIndex];
			// Async loading assets
			if (!isAssetLoadingInProgress)
			{
				isAssetLoadingInProgress = true;
				// currentQuest is captured by the lambda, so the callback places the quest that
				// was current when this load started.
				ContentLibrary.LoadTemplateAsync(currentQuest.PackId, currentQuest.TemplatePath, (GameObject template) =>
				{
					InstantiateQuestPrefab(state, currentQuest, template, input);
					questIndex++;
					isAssetLoadingInProgress = false;
				}
				);
			}
			return false;
		}

		public void Visualize(MapGenStateData state, MapGenInputData input)
		{
			// Highlights in red the spawned rooms that belong to the quest being processed.
			if (questIndex >= state.spawnedQuests.Count)
			{
				return;
			}

			QuestData currentQuest = state.spawnedQuests[questIndex];

			foreach (SpawnedRoom spawnedRoom in state.spawnedRooms)
			{
                if(spawnedRoom.Room.ParentQuestId == currentQuest.QuestId)
                {
					MapGeneratorDebug.DrawRoomGizmos(spawnedRoom, Color.red);
				}
			}
		}
	}
}
