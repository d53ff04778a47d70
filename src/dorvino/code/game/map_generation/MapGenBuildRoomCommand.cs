/*
 * Places one room on the map as a queued step of generation. Execute decides where the room
 * attaches. Isolated rooms go on a ring outside the current map bounds. The first room gets a
 * parentless synthetic exit. Every other room tries the shuffled exits returned by
 * GetCandidateExits, checked by ExitFitsRoom and positioned by TryPlaceRoom. Once attached, the
 * room's own exits go onto the shared availableExits list, tagged with critical path index,
 * ancestry ids and layer; later commands choose from that list, so results depend on the order
 * commands run.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.map_generation
{
    public class MapGenBuildRoomCommand : IMapGenCommand
    {
        public RoomData room;
        public RoomPlacementMode placementMode;
        /// <summary>
        /// Limits AddLeaf candidates to this section's exits and keys the section flags read from
        /// state.sectionsData, so it must name a section already added to the state.
        /// </summary>
        public string sectionId;

        public MapGenBuildRoomCommand(RoomData room, RoomPlacementMode placementMode, string sectionId)
        {
            this.room = room;
            this.placementMode = placementMode;
            this.sectionId = sectionId;
        }

        /// <summary>
        /// Builds a fresh list of exits this room may attach to, so callers can shuffle it without
        /// reordering availableExits; Isolated and unknown modes give an empty list.
        /// </summary>
        List<MapGenRoomExit> GetCandidateExits(MapGenStateData state)
        {
            List<MapGenRoomExit> candidates = new List<MapGenRoomExit>();

            switch (placementMode)
            {
                case RoomPlacementMode.BuildChain:
                    // BuildChain keeps exits at the current end of the chain; if any of those are
                    // CriticalExit, only they are kept, otherwise any exit at that index will do.
                    var candidatesCC = new List<MapGenRoomExit>();
                    foreach (var exit in state.availableExits)
                    {
                        if (exit.CriticalPathIndex == state.currentCriticalPathIndex)
                        {
                            candidates.Add(exit);

                            if (exit.ExitData.Type == ExitType.CriticalExit)
                            {
                                candidatesCC.Add(exit);
                            }
                        }
                    }

                    if (candidatesCC.Count > 0)
                    {
                        candidates.Clear();
                        candidates.AddRange(candidatesCC);
                    }

                    break;
                case RoomPlacementMode.AddLeaf:
                    // Highest exitLayer among this section's exits, starting from 0; Oven rooms
                    // accept only this layer. Example: layers 0, 1 and 3 give outerLayer 3.
                    int outerLayer = 0;
                    for (int i = 0; i < state.availableExits.Count; i++)
                    {
                        if (state.availableExits[i].sectionId != sectionId)
                            continue;

                        if (state.availableExits[i].exitLayer > outerLayer)
                        {
                            outerLayer = state.availableExits[i].exitLayer;
                        }
                    }

                    // Index of the placed room named by LinkParentId; the last match in
                    // spawnedRooms wins, and -1 stays when the parent isn't placed yet.
                    int cpIndex = -1;
                    foreach (var spawnedRoom in state.spawnedRooms)
                    {
                        if (spawnedRoom.Room.RoomId == this.room.LinkParentId)
                            cpIndex = spawnedRoom.CriticalPathIndex;
                    }
                    
                    if (cpIndex == -1)
                    {
                        if (room.LinkType == RoomLinkType.Branch || room.LinkType == RoomLinkType.Before || room.LinkType == RoomLinkType.After)
                        {
                            DorvinoDebug.LogError("Room doesn't have parent link set up!: " + room.RoomId);
                        }
                    }

                    foreach (var exit in state.availableExits)
                    {
                        //Filter out rooms from different sections
                        if (exit.sectionId != sectionId)
                            continue;

                        bool usesOven = state.sectionsData[sectionId].usesOven;
                        bool isValid = false;
                        switch (room.LinkType)
                        {
                            case RoomLinkType.Root:
                            case RoomLinkType.Isolated:
                                // In oven sections, layer 0 exits are excluded, so these rooms
                                // hang only from exits Execute gave a layer of 1 or more.
                                if (usesOven)
                                {
                                    isValid = exit.exitLayer >= 1;
                                }
                                else
                                {
                                    isValid = true;
                                }

                                break;
                            
                            case RoomLinkType.Before:
                                if (usesOven)
                                {
                                    // Before accepts exits earlier on the chain than the parent:
                                    // with cpIndex 3, indices 0 to 2 qualify.
                                    isValid = exit.exitLayer >= 1 && exit.CriticalPathIndex < cpIndex;
                                }
                                else
                                {
                                    isValid = exit.CriticalPathIndex < cpIndex;
                                }

                                break;
                            
                            case RoomLinkType.Branch:
                                // Branch needs an exit at the parent's index whose ancestry
                                // contains the parent, meaning it belongs to the parent or to a
                                // room attached below it.
                                isValid = exit.CriticalPathIndex == cpIndex && exit.RootRoomsIds.Contains(this.room.LinkParentId);
                                break;
                            
                            case RoomLinkType.After:
                                isValid = exit.CriticalPathIndex >= cpIndex;
                                break;

                            case RoomLinkType.Oven:
                                // Oven rooms need the deepest layer in the section, and only once
                                // that layer is at least 3.
                                bool outermostBranch = exit.exitLayer == outerLayer && outerLayer > 2;
                                isValid = outermostBranch;
                                break;
                        }

                        if (isValid)
                        {
                            candidates.Add(exit);
                        }
                    }
                    break;
                case RoomPlacementMode.Isolated:
                    break;

                default:
                    break;
            }

            return candidates;
        }

        /// <summary>
        /// True when the room has a non-critical exit facing opposite the candidate exit, which
        /// Execute then treats as the entrance. The parameter hides the room field.
        /// </summary>
        bool ExitFitsRoom(SpawnedRoom room, MapGenRoomExit exit)
        {
            foreach (var roomExit in room.Room.Exits)
            {
                if (roomExit.Direction == MapGenHelpers.Invert(exit.ExitData.Direction) && roomExit.Type != ExitType.CriticalExit)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tries up to 20 random positions beside the exit. Each is padded by RoomOverlapDistance
        /// and tested against the unpadded rect of every placed room; the first clear one is
        /// written to room.Position. If all fail, Position is left unchanged.
        /// </summary>
        bool TryPlaceRoom(MapGenStateData state, SpawnedRoom room, MapGenRoomExit exit)
        {
            for (int attempt = 0; attempt < 20; attempt++)
            {
                var position = MapGenHelpers.GetRandomizedRoomPosition(room.Room, exit, state);
                var boundaries = MapGenHelpers.GetRoomRect(room.Room, position, state.metrics.RoomOverlapDistance);

                bool isIntersectionFound = false;
                foreach (var roomToCheck in state.spawnedRooms)
                {
                    var targetBoundaries = MapGenHelpers.GetRoomRect(roomToCheck.Room, roomToCheck.Position, 0);
                    isIntersectionFound |= targetBoundaries.Overlaps(boundaries);
                }

                if (!isIntersectionFound)
                {
                    room.Position = position;
                    return true;
                }
            }

            return false;
        }

        public void Visualize(MapGenStateData state, MapGenInputData input)
        {
            var candidates = GetCandidateExits(state);
            foreach (var exit in state.availableExits)
            {
                MapGeneratorDebug.DrawExit(exit, Color.white);
            }

            foreach (var exit in candidates)
            {
                MapGeneratorDebug.DrawExit(exit, Color.green);
            }
        }

        /// <summary>
        /// Spreads rooms over a circle around the map bounds by index share: with 4 isolated rooms,
        /// index 1 sits at angle π/2, straight up. The radius is the box's half-diagonal plus half
        /// the room's diagonal, and each added room grows the box, so later rooms land further out.
        /// </summary>
        private void PlaceIsolatedRoom(MapGenStateData state)
        {
            SpawnedRoom newRoom = new SpawnedRoom();
            newRoom.Room = room;
            newRoom.CriticalPathIndex = 0;
            newRoom.Entrance = Direction.None;
            var radius = state.mapBoundingBox.extents.magnitude + room.Size.magnitude * 0.5f;
            var angleStep = 2f * Mathf.PI;
            var angle = state.currentIsolatedRoomIndex / (float) state.isolatedRoomsCount * angleStep;
            var dir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            newRoom.Position = (Vector2) state.mapBoundingBox.center + dir * radius;
            // Only Isolated commands advance currentIsolatedRoomIndex and stay out of the camera
            // bounds; oven rooms sent here from Execute keep their own mode and do neither.
            state.AddSpawnedRoom(newRoom, placementMode);
            
            return;
        }

        public bool Execute(MapGenStateData state, MapGenInputData input)
        {
            if (placementMode == RoomPlacementMode.Isolated)
            {
                PlaceIsolatedRoom(state);
                return true;
            }
            
            SpawnedRoom newRoom = new SpawnedRoom();
            newRoom.Room = room;

            MapGenRoomExit theExit = null;

            var layerOffset = 0;
            // The first room gets a parentless exit with empty ancestry and is never run through
            // TryPlaceRoom, so it keeps its default position.
            if (state.spawnedRooms.Count == 0)
            {
                newRoom.CriticalPathIndex = 0;

                theExit = new MapGenRoomExit();
                theExit.ExitData = RoomExitData.NullExit;
                theExit.ParentRoom = null;
                theExit.RootRoomsIds = new HashSet<string>();
                theExit.CriticalPathIndex = 0;
            }
            else
            {
                var candidates = GetCandidateExits(state);
                if (candidates.Count > 0)
                {
                    // Candidates are tried in shuffled order; the first that fits and has free
                    // space wins.
                    MapGenHelpers.ShuffleList(candidates, state);

                    for (int i = 0; i < candidates.Count; i++)
                    {
                        var candidateExit = candidates[i];
                        if (ExitFitsRoom(newRoom, candidateExit) && TryPlaceRoom(state, newRoom, candidateExit))
                        {
                            theExit = candidates[i];

                            // layerOffset becomes the exitLayer of the new room's exits. When the
                            // section branches from the quest, oven rooms reset to 0 and others go
                            // one deeper than the parent exit. Otherwise chain rooms stay at 0, a
                            // chain oven room starts at 1, and leaves go one deeper: a leaf on a
                            // layer 2 exit gets layer 3 exits.
                            if (state.sectionsData[sectionId].branchesFromQuest)
                            {
                                if (room.LinkType == RoomLinkType.Oven)
                                {
                                    layerOffset = 0;
                                }
                                else
                                {
                                    layerOffset = theExit.exitLayer + 1;
                                }
                            }
                            else
                            {
                                if (placementMode != RoomPlacementMode.BuildChain)
                                {
                                    layerOffset = theExit.exitLayer + 1;
                                }
                                else if (room.LinkType == RoomLinkType.Oven)
                                {
                                    layerOffset = 1;
                                }
                            }
                            
                            // An exit carries at most one room, so the used exit leaves the shared
                            // list.
                            state.availableExits.Remove(theExit);
                            break;
                        }
                    }
                    
                    //We've tried a lot but weren't able to place new room anywhere
                    if (theExit == null)
                    {
                        throw new System.Exception("Can't place room, panic! " + room.RoomId);
                    }
                }
                else
                {
                    if (room.LinkType == RoomLinkType.Oven)
                    {
                        PlaceIsolatedRoom(state);
                        return true;
                    }

                    //No saved candidates, adding transit room to nowhere
                    theExit = new MapGenRoomExit();
                    theExit.ExitData = RoomExitData.NullExit;
                    theExit.ParentRoom = null;
                    theExit.RootRoomsIds = new HashSet<string>();
                    theExit.CriticalPathIndex = 0;
                }
            }

            // Chain rooms advance the global index, numbering the chain 1, 2, 3 in run order so
            // the next BuildChain command finds the new end; other rooms inherit their exit's
            // index.
            if (placementMode == RoomPlacementMode.BuildChain)
            {
                state.currentCriticalPathIndex += 1;
                newRoom.CriticalPathIndex = state.currentCriticalPathIndex;
            }
            else
            {
                newRoom.CriticalPathIndex = theExit.CriticalPathIndex;
            }

            newRoom.Entrance = MapGenHelpers.Invert(theExit.ExitData.Direction);

            //Adding new exits from the room
            foreach (var newRoomExit in room.Exits)
            {
                if (newRoomExit.Direction == newRoom.Entrance)
                    continue;

                //Add new exits
                MapGenRoomExit newExit = new MapGenRoomExit();
                newExit.sectionId = sectionId;
                newExit.ExitData = newRoomExit;
                newExit.ParentRoom = newRoom;
                // Ancestry is the parent exit's set plus this room's id, which Branch filtering
                // relies on.
                newExit.RootRoomsIds = new HashSet<string>(theExit.RootRoomsIds);
                newExit.RootRoomsIds.Add(room.RoomId);
                newExit.CriticalPathIndex = newRoom.CriticalPathIndex;
                newExit.exitLayer = layerOffset;

                state.availableExits.Add(newExit);
            }

            var positionA = MapGenHelpers.ComputeExitPosition(theExit);
            var offsetB = MapGenHelpers.ComputeExitOffset(newRoom.Room, newRoom.Entrance);
            var positionB = newRoom.Position + offsetB;

            SpawnedRoad road = new SpawnedRoad();
            road.Start = positionA;
            if (theExit.ParentRoom != null)
            {
                road.StartRoomCenter = theExit.ParentRoom.Position;
            }
            else
            {
                road.StartRoomCenter = Vector2.zero;
            }

            road.End = positionB;
            road.EndRoomCenter = newRoom.Position;
            road.IsOnCriticalPath = placementMode == RoomPlacementMode.BuildChain;

            // Rooms are indexed by RoomId, so placing two rooms with the same id throws.
            state.AddSpawnedRoad(road);
            state.AddSpawnedRoom(newRoom, placementMode);

            return true;
        }
    }

}
