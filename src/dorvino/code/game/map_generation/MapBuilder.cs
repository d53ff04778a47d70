/*
 * Drives procedural map generation for a scene from a MonoBehaviour. Update polls each frame until
 * the shared content library has finished loading. It then builds the generator input from the
 * current game's map transition, or from a fallback map, and starts a coroutine that rebuilds the
 * generator's command list and runs it one command per frame, adding one to the seed and retrying
 * after any failure. After a successful run it gives dead-end rooms a secret entrance, a tiny
 * house and a chest, stores the seed and posts a level-generation-completed event. In step-by-step
 * mode the Space key builds and runs the commands instead of the coroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.map_generation {
    public class MapBuilder : MonoBehaviour {
        [Header("Generation Data")]
        public int Seed;

        [Header("Settings")]
        public GenerationTimeOptions GenerationTime;
        /// <summary>
        /// ManualStepByStep leaves generation to the Space key in Update. The other two start the
        /// coroutine once content is ready, but only GlobalsInstance also waits for
        /// Globals.Instance to exist; nothing in Awake starts generation for the Awake option.
        /// </summary>
        public enum GenerationTimeOptions {
            ManualStepByStep, Awake, GlobalsInstance
        }

        [Strings.DorvinoProperty("dorvino.code.game.Strings+SpawnPoints.Values")]
        public string FallbackSpawnPoint = "LevelStart";

        public bool DrawGizmos;
        /// <summary>
        /// These three flags are passed straight to BuildCommandList, both in the coroutine and in
        /// step-by-step mode.
        /// </summary>
        public bool InstantiateRooms;
        public bool InstantiateBorders;
        public bool InstantiateRoads;
        /// <summary>
        /// When true, a command that throws during execution is not caught, so the exception leaves
        /// the coroutine and no retry, dead-end marking or completion event follows.
        /// </summary>
        public bool StopOnException;

        [Header("Fallback")]
        public MapData FallbackMapData;

        [Header("Runtime Data")]
        private bool wasGeneratorStarted;
        /// <summary>
        /// Created anew in SetupMapData and null until content has loaded; its State feeds dead-end
        /// marking and the completion event.
        /// </summary>
        private MapGenerator Generator;

        /// <summary>
        /// Taken from Globals.Content the first time it is available and then kept, so LoadContent
        /// is called only once.
        /// </summary>
        private ContentLibrary LoadedContentLibrary;

        private void CleanUp()
        {
            // Children are collected first so the Destroy calls run outside the enumeration over
            // transform. Destroy takes effect at the end of the frame, which is why the coroutine
            // yields right after calling this.
            List<GameObject> children = new List<GameObject>();
            foreach (Transform child in transform)
                children.Add(child.gameObject);
            children.ForEach(child => Destroy(child));
        }

        public void Awake()
        {
            wasGeneratorStarted = false;
        }

        /// <summary>
        /// Dev-mode override that scans the command line for +forcemapdata followed by a map data
        /// id and replaces input.mapData with the library entry for that id. A flag at the very end
        /// with no id after it is ignored, and any exception leaves the input unchanged.
        /// </summary>
        private void TrySetCommandLineMapData(MapGenInputData input)
        {
            try
            {
                string[] args = System.Environment.GetCommandLineArgs();
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i].Equals("+forcemapdata", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (i + 1 >= args.Length)
                            continue;
                        string mapDataId = args[i + 1];

                        MapData mapData = Globals.Content.MapDataLibrary.GetById(mapDataId);
                        input.mapData = mapData;
                        // Only the first usable occurrence of the flag is applied.
                        break;
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Must run after ShouldStartGenerator has returned true, because it reads
        /// LoadedContentLibrary.
        /// </summary>
        public void SetupMapData()
        {
            Generator = new MapGenerator();

            var input = new MapGenInputData();

            if(DorvinoGame.CurrentGame != null) {
                // Fills the transition with the fallback map and spawn point, so the read of
                // CurrentMapData below sees a map.
                if(DorvinoGame.CurrentGame.MapTransition.CurrentMapData == null) {                 
                    DorvinoGame.CurrentGame.MapTransition.SetupAsFallback(FallbackMapData, FallbackSpawnPoint);
                }
                var currentQuestState = DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState;
                // Without an active quest state, the chapter id is the literal no_chapter.
                input.ChapterId = currentQuestState == null? "no_chapter": currentQuestState.CurrentChapterId;
                input.mapData = DorvinoGame.CurrentGame.MapTransition.CurrentMapData;
            } else {
                input.mapData = FallbackMapData;
            }
            
            if (DorvinoGame.IsDevMode)
            {
                TrySetCommandLineMapData(input);
            }
            // The environment set is chosen by the map's environment tag; a missing set throws
            // before Generator.Setup is reached.
            input.environmentLibrary = LoadedContentLibrary.GetEnvironmentLibrarySet(input.mapData.EnvironmentTag);
            if (input.environmentLibrary == null)
                throw new System.Exception("Environment not found!");

            input.questsLibrary = LoadedContentLibrary.Quests;

            if (Seed == -1) {
                // The int overload of Random.Range excludes its upper bound, so the seed lands in
                // 0 to int.MaxValue - 1 and can never become -1 again.
                Seed = Random.Range(0, int.MaxValue);
            }
            Generator.Setup(input, transform);
        }

        public void KickOffGeneration()
        {
            wasGeneratorStarted = true;
            // In manual mode only the started flag is set; the Space key handling in Update takes
            // over from here.
            if(GenerationTime != GenerationTimeOptions.ManualStepByStep)
                StartCoroutine(FrameByFrameGenerator());
        }

        public void OnDrawGizmos()
        {
            if (!DrawGizmos)
                return;
            if (Generator != null)
                Generator.Visualize();
        }

        /// <summary>
        /// Returns false while generation can't start yet, so Update calls it every frame. With
        /// GlobalsInstance it first waits for Globals.Instance; in every mode it then needs
        /// Globals.Content, starts its loading once, and waits for IsContentLoaded.
        /// </summary>
        private bool ShouldStartGenerator() {
            if (GenerationTime == GenerationTimeOptions.GlobalsInstance) {
                //if no Globals instance, stop and wait
                if (Globals.Instance == null)
                    return false;
            }

            if (LoadedContentLibrary == null) {
                if (Globals.Instance != null)
                    LoadedContentLibrary = Globals.Content;

                if (LoadedContentLibrary == null)
                    return false;

                LoadedContentLibrary.LoadContent();
            }


            if (LoadedContentLibrary.IsContentLoaded() == false) 
                return false;

            return true;
        }

        public void Update()
        {
            if (!wasGeneratorStarted && ShouldStartGenerator()) {
                SetupMapData();
                KickOffGeneration();                
            }

            //this can be read as
            // if the step by step mode is on
            // if the keyboard space key is hit
            if (GenerationTime == GenerationTimeOptions.ManualStepByStep && Input.GetKeyDown(KeyCode.Space))
            {
                // A press with an empty command list clears old children and builds a new list
                // from the current seed. Each later press runs one command, and once the list is
                // used up the next press rebuilds it.
                if (!Generator.HasCommands)
                {
                    CleanUp();
                    Generator.BuildCommandList(Seed, InstantiateRooms, InstantiateBorders, InstantiateRoads);
                }
                else
                {
                    Generator.ExecuteNextCommand();
                }
            }
        }

        private void NotifyLevelGenCompleted() {
            // The seed is saved only here, after a run finished without failure, so it is the seed
            // that produced the current map.
            if (DorvinoGame.CurrentGame != null && DorvinoGame.CurrentGame.MapTransition != null) {
                //we store the selected map generation seed after a success generation attempt
                DorvinoGame.CurrentGame.MapTransition.SelectedSeed = Seed;
            }


            if (Globals.Instance) {
                DorvinoBusSystem bus = Globals.Instance.Events;
                // Posted as a persistent event that carries the generator's spawned rooms and map
                // bounding box.
                bus.PostPersistentEvent(DorvinoEvents.LevelGenerationCompleted,
                    new LevelGenerationCompletedEventArgs() {
                        SpawnedRooms = Generator.State.spawnedRooms,
                        LevelBounds = Generator.State.mapBoundingBox
                    });
            }
        }

        public delegate void RaltenexDialogueCallback(RaltenexDialogueResults dialogueResults, System.Object tagData);
        /// <summary>
        /// A room counts as a dead end when exactly one of its exits is left unused; rooms without
        /// a DorvinoRoom are skipped entirely.
        /// </summary>
        private void MarkDeadEnds() {
            MapGenStateData state = Generator.State;
            //the last rooms to be placed on the MapGrid are the ones you can only exit from one side
            List<MapGenRoomExit> exitsToPopulate = state.availableExits;

            // Counts the entries in availableExits per RoomId, so spawned rooms sharing a RoomId
            // share one count. A room qualifies when its exit count minus this count is exactly 1;
            // for example, 3 exits with 2 listed gives 1. Rooms with no listed exits are never
            // considered.
            Dictionary<string, int> roomIdMap = new Dictionary<string, int>();
            for (int i = 0; i < exitsToPopulate.Count; i++) {
                string roomId = exitsToPopulate[i].ParentRoom.Room.RoomId;
                if (!roomIdMap.ContainsKey(roomId))
                    roomIdMap.Add(roomId, 1);
                else
                    roomIdMap[roomId] = roomIdMap[roomId] + 1;
            }

            List<SpawnedRoom> spawnedRooms = new List<SpawnedRoom>();
            List<SpawnedRoom> deadEnds = new List<SpawnedRoom>();

            foreach (SpawnedRoom spawnedRoom in state.spawnedRooms) {
                // room spawned doesn't have script on it (it's an NPC house, or a specific npc room that needs to be more finesse on the room exits, place it there)
                if (spawnedRoom.DorvinoRoom == null) continue;

                // spawnedRooms collects every room that has a DorvinoRoom and serves as the
                // fallback pool when no dead end exists; rooms given a feature are removed from it
                // so later picks skip them.
                spawnedRooms.Add(spawnedRoom);
                if (roomIdMap.ContainsKey(spawnedRoom.Room.RoomId)) {
                    int numExits = spawnedRoom.Room.Exits.Count;
                    int numRoomsWithExit = roomIdMap[spawnedRoom.Room.RoomId];
                    int numFreeExits = numExits - numRoomsWithExit;
                    if (numFreeExits == 1 && CanRoomBeDeadEnd(spawnedRoom)) {
                        deadEnds.Add(spawnedRoom);
                    }
                }
            }

            // Features are placed in a fixed order: secret entrance, tiny house, dead-end chest,
            // then a second secret entrance. Each pick is removed from its pool and from
            // spawnedRooms, so no room receives two of these features.
            if (MapSupportsSecretRooms()) {
                SpawnedRoom room;
                if (deadEnds.Count > 0) {
                    room = GetAvailableRoomForExtraPerkSpawning(deadEnds);
                } else {
                    // Without any dead ends, the secret entrance falls back to a combat room from
                    // all spawned rooms.
                    room = GetAvailableRoomForExtraPerkSpawning(spawnedRooms, true);
                }
                if (room != null) {
                    room.DorvinoRoom.AddSecretRoomEntrance(GetAvailableExits(room), false);
                    spawnedRooms.Remove(room);
                }
            }

            string houseQuestFlag = DorvinoGame.CurrentGame != null ? DorvinoGame.CurrentGame.Narrative.GetQuestFlag("onion_kingdom", "houses") : null;
            // The tiny house is placed only while the quest flag reads started, and only in a dead
            // end.
            if (houseQuestFlag == "started" && deadEnds.Count > 0) {
                SpawnedRoom room = GetAvailableRoomForExtraPerkSpawning(deadEnds);
                if (room != null) {
                    room.DorvinoRoom.SpawnTinyHouse(GetAvailableExits(room));
                    spawnedRooms.Remove(room);
                }
            }

            if (deadEnds.Count > 0) {
                // The chest pick skips treasure rooms.
                SpawnedRoom room = GetAvailableRoomForExtraPerkSpawning(deadEnds, false, true);
                if (room != null) {
                    room.DorvinoRoom.SpawnDeadEndChest(GetAvailableExits(room));
                    spawnedRooms.Remove(room);
                }
            }

            // The second entrance, passed true, needs the double secret room perk as well as map
            // support.
            if (Generator.HasDoubleSecretRoomPerk() && MapSupportsSecretRooms()) {
                SpawnedRoom room;
                if (deadEnds.Count > 0) {
                    room = GetAvailableRoomForExtraPerkSpawning(deadEnds, false, false);
                } else {
                    room = GetAvailableRoomForExtraPerkSpawning(spawnedRooms, true, false);
                }
                if (room != null) {
                    room.DorvinoRoom.AddSecretRoomEntrance(GetAvailableExits(room), true);
                }
            }
        }

        /// <summary>
        /// Draws random rooms from the pool up to 15 times, with replacement, so the same room can
        /// be drawn again. A draw is rejected if it has no DorvinoRoom, if onlyIfCombatRoom is set
        /// and it isn't a combat room, or if skipTreasure is set and it is a treasure room. The
        /// accepted room is removed from the caller's list; after 15 rejections the method returns
        /// null.
        /// </summary>
        private SpawnedRoom GetAvailableRoomForExtraPerkSpawning(List<SpawnedRoom> roomPool, bool onlyIfCombatRoom = false, bool skipTreasure = false) {
            SpawnedRoom room = null;
            int maxRetries = 15;
            int retryCount = 0;
            bool foundRoom = false;
            do {
                room = roomPool.RandomElement();
                foundRoom = true;
                if (room.DorvinoRoom == null) { //a bug where we got no room spawned with no components, this will give a room without much actions or so
                    foundRoom = false;
                } else {
                    if (onlyIfCombatRoom && !room.DorvinoRoom.IsCombatRoom()) {
                        foundRoom = false;
                    } 

                    if (skipTreasure && room.DorvinoRoom.IsTreasureRoom()) {
                        foundRoom = false;
                    }
                }

                retryCount++;
            } while (!foundRoom && retryCount < maxRetries);

            if (foundRoom) {
                roomPool.Remove(room);
                return room;
            }

            return null;
        }

        /// <summary>
        /// Collects the entries of availableExits whose ParentRoom is this exact room instance,
        /// matched by reference rather than by RoomId.
        /// </summary>
        private List<MapGenRoomExit> GetAvailableExits(SpawnedRoom room) {
            List<MapGenRoomExit> exits = new List<MapGenRoomExit>();
            List<MapGenRoomExit> exitsToPopulate = Generator.State.availableExits;
            for (int i = 0; i < exitsToPopulate.Count; i++) {
                if (exitsToPopulate[i].ParentRoom == room) {
                    exits.Add(exitsToPopulate[i]);
                }
            }
            return exits;
        }

        /// <summary>
        /// True when any scene of the input map data carries the secret_room tag.
        /// </summary>
        private bool MapSupportsSecretRooms() {
            var scenes = Generator.InputData.mapData.Scenes;
            foreach (var scene in scenes) {
                if (scene.HasTag("secret_room")) {
                    return true;
                }
            }
            return false;
        }

        private bool CanRoomBeDeadEnd(SpawnedRoom roomToTest) {
            
            // Requires a DorvinoQuest on the room or a parent; a room whose quest tags contain any
            // listed word is kept from being a dead end.
            TagList tags =  roomToTest.DorvinoRoom.GetComponentInParent<DorvinoQuest>().QuestTags;
            // A single matching word is enough to reject the room.
            string[] deadEndCriteria = { "exit", "oven", "skip_cave", "quest", "encounter", "tools" };

            for (int i = 0; i < deadEndCriteria.Length; i++) {
                if (tags.HasTagThatContains(deadEndCriteria[i])) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Retries until a full build and run succeed. Each attempt clears children and waits a
        /// frame so that destroyed objects are gone, builds the commands, waits another frame, then
        /// runs one command per frame. Any caught failure adds one to the seed and starts over,
        /// with no limit on attempts.
        /// </summary>
        private System.Collections.IEnumerator FrameByFrameGenerator()
        {
            var mapGenFailed = false;
            do{
                mapGenFailed = false;
                CleanUp();
                yield return null;

                //First build the commands with error control
                try
                {
                    Generator.BuildCommandList(Seed, InstantiateRooms, InstantiateBorders, InstantiateRoads);
                }
                catch (System.Exception e)
                {
                    mapGenFailed = true;
                    if (e != null)
                        DorvinoDebug.LogError(e.Message);
                    DorvinoDebug.LogWarning("MapGen Failed. Increasing Seed to " + Seed);
                    // A build failure skips execution entirely and retries with the next seed.
                    Seed++;
                }

                //Secondly executes them. We still want to show wrong commands. The exception happens after adding a wrong command
                yield return null;
                if (!mapGenFailed)
                {
                    while (Generator.HasCommands)
                    {
                        if (StopOnException)
                        {
                            Generator.ExecuteNextCommand();
                        }
                        else
                        {
                            try
                            {
                                Generator.ExecuteNextCommand();
                            }
                            catch (System.Exception e)
                            {
                                mapGenFailed = true;
                                DorvinoDebug.LogError(e.Message);
                                DorvinoDebug.LogStackTrace();
                                DorvinoDebug.LogWarning("MapGen Failed. Increasing Seed to " + Seed);
                                Seed++;
                                // Abandons the remaining commands and restarts the outer loop.
                                break;
                            }
                        }
                        yield return null;
                    }
                }

                //keep doing this until map gen is successful
            } while (mapGenFailed == true);

            DorvinoDebug.LogWarning("MapGen Success with Seed " + Seed);

            // Reached only after a successful attempt, so dead-end marking works on the final
            // Generator.State.
            MarkDeadEnds();
            NotifyLevelGenCompleted();
        }

    }
}
