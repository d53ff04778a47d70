/*
 * Holds the data that map generation reads and writes: room and quest definitions, tuning metrics,
 * and the shared MapGenStateData. Rooms from chosen quests are sorted by link type into a
 * section's RoomPools, then drawn from those pools and queued for building. Placed rooms, roads,
 * open exits, the seeded random source and the growing map bounds all live in the state. Set Seed,
 * then call Reset, before anything else touches the state, because Reset creates the collections
 * and the generator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;
using Object = UnityEngine.Object;
using Random = System.Random;


namespace dorvino.code.game.map_generation
{
    [Serializable]
    public class RoomData
    {
        /// <summary>
        /// Key for spawnedRoomsById and for exit ancestry sets; other rooms refer to this room
        /// through LinkParentId.
        /// </summary>
        public string RoomId;
        public string ParentQuestId;
        public RoomLinkType LinkType;
        /// <summary>
        /// RoomId of the placed room that Branch, Before and After rooms position themselves
        /// against.
        /// </summary>
        public string LinkParentId;
        public List<RoomExitData> Exits;
        public Vector2 Size;
        public MapGridData GridData;
        public bool IsInterior;
        public bool KeepFloorClean;

        public override string ToString()
        {
            return RoomId;
        }
    }

    [Serializable]
    public class QuestData
    {
        public string QuestId;
        public TagList QuestTags;
        public List<RoomData> Rooms;
        public QuestRestrictions Restrictions;
        public string TemplatePath;
        public string PackId;

        public QuestData()
        {
            this.Rooms = new List<RoomData>();
            Restrictions = default;
        }

        public override string ToString()
        {
            return QuestId;
        }
    }

    [Serializable]
    public class TagFilter
    {
        public TagList RequiredTags;
        public TagList ExcludedTags;

        public override string ToString()
        {
            return "REQ:|" + RequiredTags.ToString() + "| NO: |" + ExcludedTags.ToString() + "|";
        }

        public bool IsMatch(TagList taglist)
        {
            return taglist.HasAndExcludes(RequiredTags, ExcludedTags);
        }
    }
    

    [Serializable]
    public class MapMetrics
    {
        /// <summary>
        /// Inspector-tuned values; RoomOverlapDistance pads rooms during placement tests,
        /// RoomBoundsPadding pads them when the map bounds grow.
        /// </summary>
        [Header("Blockers")]
        public bool ShowCollidingBlockers = false;
        
        [Header("Layout")]
        public float RoomOverlapDistance = 1.0f;
        public float RoomSlideRatio = 1.0f;
        public float RoadLengthMin = 1.0f;
        public float RoadLengthMax = 2.0f;
        
        [Header("Borders")]
        public float RoomBoundsPadding = 4;
        public float BorderFillRate = 0.6f;
        public float FloorPadding = 30f;
        
        [Header("Roads")]
        public bool GenerateRoadPatches = true;
        public float RoadWidth = 4f;
        public float RoadPatchesSpacing = 1;
        public int RoadSegments = 5;
        public float RoadRandomness = 1f;
        public float RoadEdgeThickness = 1f;
    }

    [Serializable]
    public struct RoomExitData
    {
        public Vector2 Offset;
        public Direction Direction;
        public ExitType Type;

        /// <summary>
        /// Placeholder for parentless rooms: zero offset, no direction, and Type left at the enum
        /// default.
        /// </summary>
        public static RoomExitData NullExit
        {
            get
            {
                return new RoomExitData
                {
                    Offset = Vector2.zero,
                    Direction = Direction.None,
                };
            }
        }
    }

    public class SpawnedRoad
    {
        public Vector2 Start;
        public Vector2 StartRoomCenter;

        public Vector2 End;
        public Vector2 EndRoomCenter;
        
        public bool IsOnCriticalPath;
    }

    public class SpawnedRoom
    {
        public DorvinoRoom DorvinoRoom;
        public RoomData Room;
        public Vector2 Position;
        public Direction Entrance;
        /// <summary>
        /// Chain rooms count up from 1; other rooms copy their exit's index, and isolated rooms use
        /// 0.
        /// </summary>
        public int CriticalPathIndex;
        
        //For reliable spawning to safe spots
        public List<Vector2> combatBlockerGridCells;
    }
    
    public class MapGenInputData
    {
        public string ChapterId;
        public MapData mapData;
        public QuestLibrary questsLibrary;
        public EnvironmentAssetsLibrarySet environmentLibrary;
    }

    public class RoomPool : List<RoomData>
    {
        /// <summary>
        /// Removes the room as it returns it, so a drawn room can't be drawn again; an out-of-range
        /// index throws.
        /// </summary>
        public RoomData ExtractAtIndex(int index)
        {
            var room = this[index];
            this.RemoveAt(index);
            return room;
        }

        public override string ToString()
        {
            return string.Format("RoomPool({0})", this.Count);
        }
    }
    
    public class MapSectionData
    {
        public string SectionId;
        public RoomData MainQuestRoot;
        public RoomPool MainQuestRoomsPool;
        public RoomPool CriticalRoomsPool;
        public RoomPool OvenRoomsPool;
        public RoomPool SecondaryRoomsPool;
        public RoomPool IsolatedRoomsPool;
        public bool usesOven;
        public bool branchesFromQuest;

        public MapSectionData(string sectionId)
        {
            SectionId = sectionId;
            MainQuestRoomsPool = new RoomPool();
            CriticalRoomsPool = new RoomPool();
            SecondaryRoomsPool = new RoomPool();
            IsolatedRoomsPool = new RoomPool();
            OvenRoomsPool = new RoomPool();
        }

        /// <summary>
        /// Counts the main quest root as one room plus the main, critical and secondary pools; oven
        /// and isolated rooms are left out. SelectQuests compares this against the section's room
        /// budget.
        /// </summary>
        public int TotalRoomsInPools => 1 + MainQuestRoomsPool.Count + CriticalRoomsPool.Count + SecondaryRoomsPool.Count;

        /// <summary>
        /// The main quest's Root room becomes MainQuestRoot, and the last one wins if there are
        /// several. Isolated rooms get their own pool, and every other room joins the main quest
        /// pool, including oven-linked ones.
        /// </summary>
        public void ProcessMainQuest(QuestData quest)
        {
            foreach (var room in quest.Rooms)
            {
                if (room.LinkType == RoomLinkType.Root)
                {
                    MainQuestRoot = room;
                }
                else if (room.LinkType == RoomLinkType.Isolated)
                {
                    IsolatedRoomsPool.Add(room);
                }
                else
                {
                    MainQuestRoomsPool.Add(room);
                }
            }
        }

        /// <summary>
        /// In other quests, Root rooms become critical chain candidates, Oven and Isolated rooms
        /// get their own pools, and the rest become secondary leaves.
        /// </summary>
        public void ProcessQuest(QuestData quest)
        {
            foreach (var room in quest.Rooms)
            {
                if (room.LinkType == RoomLinkType.Root)
                {
                    CriticalRoomsPool.Add(room);
                }
                else if (room.LinkType == RoomLinkType.Isolated)
                {
                    IsolatedRoomsPool.Add(room);
                }
                else if (room.LinkType == RoomLinkType.Oven)
                {
                    OvenRoomsPool.Add(room);
                }
                else
                {
                    SecondaryRoomsPool.Add(room);
                }
            }
        }
    }

    public class MapGenRoomExit
    {
        /// <summary>
        /// Null for the synthetic exit of a parentless room.
        /// </summary>
        public SpawnedRoom ParentRoom;
        public int CriticalPathIndex;
        public RoomExitData ExitData;
        /// <summary>
        /// RoomIds of the owning room and every room above it along its attachment path.
        /// </summary>
        public HashSet<string> RootRoomsIds;
        public string sectionId;
        /// <summary>
        /// Depth set by the build command; oven rules compare it with 1 and with the section's
        /// deepest layer.
        /// </summary>
        public int exitLayer;
    }

    public class MapGenStateData
    {
        public MapMetrics metrics;

        public int Seed;
        public Dictionary<string, MapSectionData> sectionsData;
        public List<QuestData> spawnedQuests;

        public List<SpawnedRoom> spawnedRooms;
        public Dictionary<string, SpawnedRoom> spawnedRoomsById;
        public List<SpawnedRoad> spawnedRoads;

        /// <summary>
        /// Open attachment points; each build adds the new room's exits and removes the one it
        /// used.
        /// </summary>
        public List<MapGenRoomExit> availableExits;

        public MapGridData grid;

        /// <summary>
        /// Index of the latest chain room; 0 until the first BuildChain command runs.
        /// </summary>
        public int currentCriticalPathIndex;
        /// <summary>
        /// This count grows while commands are queued and the index grows while they run, so ring
        /// angles divide the circle by the final total.
        /// </summary>
        public int isolatedRoomsCount;
        public int currentIsolatedRoomIndex;
        public Bounds mapCameraRegionBounds;
        /// <summary>
        /// Grows with every placed room; the camera region does the same but skips isolated rooms.
        /// </summary>
        public Bounds mapBoundingBox;

        private Random random;

        public MapGenStateData()
        {
        }

        public float RandomRange(float min, float max)
        {
            // Maps a uniform double in [0, 1) onto min to max; Lerp clamps, so the result stays
            // between them.
            return Mathf.Lerp(min, max, (float) random.NextDouble());
        }

        public int RandomInt(int maxValue = Int32.MaxValue)
        {
            // Uniform value in [0, maxValue); a maxValue of 0 gives 0.
            return random.Next(maxValue);
        }

        public T RandomSelect<T>(List<T> list)
        {
            return list[RandomInt(list.Count)];
        }

        public void Reset(MapMetrics metrics)
        {
            this.metrics = metrics;
            this.sectionsData = new Dictionary<string, MapSectionData>();
            this.spawnedRooms = new List<SpawnedRoom>();
            this.spawnedRoomsById = new Dictionary<string, SpawnedRoom>();
            this.spawnedRoads = new List<SpawnedRoad>();
            this.spawnedQuests = new List<QuestData>();
            this.availableExits = new List<MapGenRoomExit>();
            this.currentCriticalPathIndex = 0;
            // A default Bounds is a zero-size box at the origin, so the grown bounds always
            // include the origin.
            this.mapBoundingBox = new Bounds();
            this.mapCameraRegionBounds = new Bounds();
            this.isolatedRoomsCount = 0;
            this.currentIsolatedRoomIndex = 0;
            // The same Seed and the same order of calls reproduce the same random sequence.
            random = new Random(Seed);
        }

        public MapSectionData AddSection(string sectionId)
        {
            var section = new MapSectionData(sectionId);
            // Adding a section id that already exists throws.
            sectionsData.Add(sectionId, section);
            return section;
        }

        public void AddSpawnedRoom(SpawnedRoom room, RoomPlacementMode placementMode)
        {
            this.spawnedRooms.Add(room);
            this.spawnedRoomsById.Add(room.Room.RoomId, room);

            if (placementMode == RoomPlacementMode.Isolated)
            {
                currentIsolatedRoomIndex += 1;
            }
            
            // Encapsulating both corners of the padded rect grows the box to cover the whole room.
            var roomRect = MapGenHelpers.GetRoomRect(room.Room, room.Position, this.metrics.RoomBoundsPadding);
            mapBoundingBox.Encapsulate(roomRect.min);
            mapBoundingBox.Encapsulate(roomRect.max);

            if (placementMode != RoomPlacementMode.Isolated)
            {
                mapCameraRegionBounds.Encapsulate(roomRect.min);
                mapCameraRegionBounds.Encapsulate(roomRect.max);
            }
        }

        public void AddSpawnedRoad(SpawnedRoad road)
        {
            this.spawnedRoads.Add(road);
        }

        /// <summary>
        /// Matches the owning room by reference as well as the direction; a null list means no
        /// match.
        /// </summary>
        public bool IsRoomExitInAvialableList(SpawnedRoom room, Direction direction)
        {
            if (this.availableExits == null)
                return false;

            foreach (var exit in availableExits)
            {
                if (exit.ParentRoom == room && exit.ExitData.Direction == direction)
                    return true;
            }

            return false;
        }
    }
}
