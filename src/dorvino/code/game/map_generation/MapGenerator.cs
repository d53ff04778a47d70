/*
 * Runs map generation as a queue of commands. BuildCommandList seeds a fresh state, picks quests
 * for each section and sorts their rooms into pools. It then queues one build command per room
 * drawn from those pools, followed by commands for roads, floors, borders, quests and camera
 * regions. Nothing is placed until callers run ExecuteNextCommand repeatedly, until HasCommands is
 * false. Call Setup first, because selection reads the input data and the queued commands receive
 * the root transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;
using Random = System.Random;
using Object = UnityEngine.Object;

namespace dorvino.code.game.map_generation
{
    [Serializable]
    public class MapGenerator
    {
        public MapGenPhase Phase;
        private MapGenInputData input;
        private MapGenStateData state;
        /// <summary>
        /// Pending work in order; index 0 runs next.
        /// </summary>
        private List<IMapGenCommand> commands;
        
        //Instance towards the generated map, that holds colliders and other variables
        private Transform rootTransform;

        public bool HasCommands => commands != null && commands.Count > 0;

        public MapGenInputData InputData => input;
        public MapGenStateData State => state;


        public void Setup(MapGenInputData inputData, Transform rootTransform)
        {
            this.input = inputData;
            this.rootTransform = rootTransform;
        }

        private void Reset(int seed)
        {
            state = new MapGenStateData();
            state.Seed = seed;
            state.Reset(input.mapData.Metrics);
            commands = new List<IMapGenCommand>();
            Phase = MapGenPhase.Start;
        }
        
        /// <summary>
        /// A seed of -1 draws a random seed from Unity's generator, while any other seed reproduces
        /// the state's random draws. The flags only decide which instantiation commands get queued;
        /// camera regions are always queued last.
        /// </summary>
        public void BuildCommandList(int seed, bool instantiateRooms = true, bool instantiateBorders = true, bool instantiateRoads = true)
        {
            if (seed == -1)
            {
                seed = UnityEngine.Random.Range(0, int.MaxValue);
            }

            // Reset must come first, since selection draws from the newly seeded generator and
            // appends to the new command list.
            Reset(seed);

            this.SelectQuests();
            this.BuildRooms();

            if (instantiateRoads)
            {
                this.InstantiateRoads();
            }

            if (instantiateBorders)
            {
                this.InstantiateFloorsAndBorders();
            }

            if (instantiateRooms)
            {
                this.InstantiateQuests();
            }

            AddCameraRegions();
        }

        void AddCameraRegions()
        {
            commands.Add(new MapGenAddCameraRegionCommand(rootTransform));
        }
        
        /// <summary>
        /// A command that returns false stays at the head and runs again on the next call, so one
        /// command can span several calls; an empty queue does nothing.
        /// </summary>
        public void ExecuteNextCommand()
        {
            if (commands.Count > 0)
            {
                var command = commands[0];
                if (command.Execute(this.state, this.input))
                {
                    commands.RemoveAt(0);
                }
            }
        }

        void AdvancePhase()
        {
        }

        /// <summary>
        /// Gathers quests tagged with every requested tag, plus the map's environment tag unless
        /// ignoreMapDataTags is set, skipping any already spawned. One is picked at random, its
        /// rooms are sorted into the section's pools (main quest rules when isMain), and it is
        /// recorded so it can't be picked again.
        /// </summary>
        QuestData FindAndAddQuest(MapSectionData sectionData, TagList tagList, bool isMain = false, bool ignoreMapDataTags = false)
        {
            var listOfTags = tagList;
            if (ignoreMapDataTags == false)
            {
                listOfTags = tagList.Union(input.mapData.EnvironmentTag);
            }

            List<QuestData> candidates = new List<QuestData>();
            foreach (var questData in this.input.questsLibrary.Quests)
            {
                if (!questData.QuestTags.HasAll(listOfTags))
                    continue;

                if (this.state.spawnedQuests.Contains(questData))
                    continue;

                //Check for unique quests limitations
                if (Globals.Instance && DorvinoGame.CurrentGame != null)
                {
                    // Story limits apply only with a running game. A no-repeat quest is skipped
                    // once the history has it. A quest tied to a flag needs that flag to exist
                    // when FlagValue is empty, or to equal FlagValue exactly otherwise.
                    var ht = DorvinoGame.CurrentGame.HistoryTracker;
                    if (questData.Restrictions.NoRepeatInStory &&
                        ht.CheckLevelQuestRecorded(questData.QuestId))
                        continue;
                    
                    if (string.IsNullOrEmpty(questData.Restrictions.QuestId) == false &&
                        string.IsNullOrEmpty(questData.Restrictions.FlagId) == false)
                    {
                        if (string.IsNullOrEmpty(questData.Restrictions.FlagValue))
                        {
                            if (!DorvinoGame.CurrentGame.Narrative.HasFlag(questData.Restrictions.QuestId, questData.Restrictions.FlagId))
                                continue;
                        }
                        else
                        {
                            if (DorvinoGame.CurrentGame.Narrative.GetQuestFlag(questData.Restrictions.QuestId, questData.Restrictions.FlagId) !=
                                questData.Restrictions.FlagValue)
                                continue;
                        }
                    }
                }

                candidates.Add(questData);
            }

            if (candidates.Count == 0)
            {
                DorvinoDebug.LogError("Cnnot find candidates: " + listOfTags.ToString());
            }

            // The pick uses the state's seeded generator, so the order of selection calls affects
            // every later draw.
            var pickedQuest = state.RandomSelect<QuestData>(candidates);

            if (isMain)
            {
                sectionData.ProcessMainQuest(pickedQuest);
            }
            else
            {
                sectionData.ProcessQuest(pickedQuest);
            }

            state.spawnedQuests.Add(pickedQuest);

            return pickedQuest;
        }

        /// <summary>
        /// Fills a shared scenes section and one section per map section. Scene quests skip the
        /// environment tag, and secret room scenes roll twice while the perk is active. Each
        /// section then gets its main quest, two oven quests when ovens apply, its secondary
        /// quests, and enough filler quests to meet its room budget.
        /// </summary>
        void SelectQuests()
        {
            var scenesSectionData = state.AddSection("mapdata_scenes");

            var doubleSecretRoomRoll = HasDoubleSecretRoomPerk();
            
            foreach (var scene in this.input.mapData.Scenes)
            {
                FindAndAddQuest(scenesSectionData, scene, false, ignoreMapDataTags:true);
                if (doubleSecretRoomRoll && scene.HasTag("secret_room"))
                {
                    FindAndAddQuest(scenesSectionData, scene, false, ignoreMapDataTags:true);
                }                
            }

            foreach (var section in this.input.mapData.Sections)
            {
                var sectionData = state.AddSection(section.SectionId);
                sectionData.usesOven = section.UseOven;
                sectionData.branchesFromQuest = section.BranchFromMainQuest;
                bool ignoreMapDataTags = input.mapData.IgnoreEnvironmentTag;
                FindAndAddQuest(sectionData, section.MainQuest, true, ignoreMapDataTags);

                if (section.UseOven && SectionSupportsOven(section))
                {
                    // Oven quests are always matched together with the environment tag.
                    var ovenTag = new TagList("oven_room");
                    for (int i = 0; i < 2; i++)
                    {
                        FindAndAddQuest(sectionData, ovenTag);
                    }
                }

                foreach (var criticalQuest in section.SecondaryQuests)
                {
                    FindAndAddQuest(sectionData, criticalQuest, false, ignoreMapDataTags);
                }

                // The shortfall is the larger of the gap to MaxRoomsCount and the chain rooms
                // still needed. Example: MaxRoomsCount 10 with 4 rooms pooled gives 6; chain
                // lengths 3 and 2 with 1 critical room gives 4; so 6 rooms are missing.
                var mandatoryRooms = section.CriticalPathLengthBefore + section.CriticalPathLengthAfter;
                var missingCriticalRooms = Math.Max(section.MaxRoomsCount - sectionData.TotalRoomsInPools,
                    mandatoryRooms - sectionData.CriticalRoomsPool.Count);
                var spawnedFillers = 0;

                DorvinoDebug.Log("Adding " + missingCriticalRooms + " filler quests!");
                if (section.FillerQuests.Count > 0)
                {
                    int maxWeight = 0;
                    foreach (var candidateFiller in section.FillerQuests)
                    {
                        maxWeight += candidateFiller.Weight;
                    }

                    // Each filler asks for its weight's share of the shortfall, rounded up. Whole
                    // quests are added until that share is covered, so totals can overshoot:
                    // weights 3 and 1 with 6 missing ask for ceil(4.5) = 5 and ceil(1.5) = 2
                    // rooms.
                    foreach (var candidateFiller in section.FillerQuests)
                    {
                        var numRoomsToSpawn =
                            Mathf.CeilToInt((candidateFiller.Weight / (float) maxWeight) * missingCriticalRooms);
                        while (numRoomsToSpawn > 0)
                        {
                            var quest = FindAndAddQuest(sectionData, candidateFiller.Tags, ignoreMapDataTags:false);
                            numRoomsToSpawn -= quest.Rooms.Count;
                            spawnedFillers += quest.Rooms.Count;
                        }
                    }
                }

                // Whatever is still missing comes from quests tagged filler; the loop counts
                // rooms, not quests.
                if (spawnedFillers < missingCriticalRooms)
                {
                    //we don't have enough fillers - spawning remaining ones with random tags
                    var missingFillers = missingCriticalRooms - spawnedFillers;
                    DorvinoDebug.Log("Not enough filler quests fit the requested criteria. Adding " + missingFillers +
                                  " random quests with \"filler\" tag!");
                    while (missingFillers > 0)
                    {
                        var quest = FindAndAddQuest(sectionData, new TagList("filler"));
                        missingFillers -= quest.Rooms.Count;
                    }
                }
            }

            // Unless the map disables it, one more quest tagged likho, plus the map's extra tags,
            // joins the scenes section.
            if (!input.mapData.IgnoreLikhoAmbush)
            {
                var likhoTags = input.mapData.ExtraLikhoTags;
                likhoTags.AddTag("likho");
                FindAndAddQuest(scenesSectionData, likhoTags);
            }
        }

        /// <summary>
        /// Queues builds in a fixed order. First, for each section: the chain before the main quest
        /// root, one oven room on the chain when ovens apply, the root, and the chain after it.
        /// Then, across all sections: leftover critical rooms, secondary rooms and main quest rooms
        /// as leaves, isolated rooms, and one oven room as a leaf. The scenes' isolated rooms come
        /// last. Every chain therefore exists before any leaf command runs.
        /// </summary>
        void BuildRooms()
        {
            foreach (var section in this.input.mapData.Sections)
            {
                var sectionData = state.sectionsData[section.SectionId];

                PlaceRoomsFromPool(sectionData.CriticalRoomsPool, section.CriticalPathLengthBefore,
                    RoomPlacementMode.BuildChain,
                    section.SectionId);
                if (section.UseOven && SectionSupportsOven(section))
                {
                    PlaceRoomsFromPool(sectionData.OvenRoomsPool, 1,
                        RoomPlacementMode.BuildChain,
                        section.SectionId);
                }
                AddSpawnRoomCommand(sectionData.MainQuestRoot, RoomPlacementMode.BuildChain, section.SectionId);
                PlaceRoomsFromPool(sectionData.CriticalRoomsPool, section.CriticalPathLengthAfter,
                    RoomPlacementMode.BuildChain,
                    section.SectionId);
            }

            foreach (var section in this.input.mapData.Sections)
            {
                var sectionData = state.sectionsData[section.SectionId];

                PlaceRoomsFromPool(sectionData.CriticalRoomsPool, -1, RoomPlacementMode.AddLeaf,
                    section.SectionId);
            }
            foreach (var section in this.input.mapData.Sections)
            {
                var sectionData = state.sectionsData[section.SectionId];

                PlaceRoomsFromPool(sectionData.SecondaryRoomsPool, -1,
                    RoomPlacementMode.AddLeaf,
                    section.SectionId);
            }
            foreach (var section in this.input.mapData.Sections)
            {
                var sectionData = state.sectionsData[section.SectionId];

                PlaceRoomsFromPool(sectionData.MainQuestRoomsPool, -1,
                    RoomPlacementMode.AddLeaf,
                    section.SectionId);
            }
            foreach (var section in this.input.mapData.Sections)
            {
                var sectionData = state.sectionsData[section.SectionId];

                PlaceRoomsFromPool(sectionData.IsolatedRoomsPool, -1, RoomPlacementMode.Isolated,
                    section.SectionId);
            }
            foreach (var section in this.input.mapData.Sections)
            {
                if (section.UseOven == false || !SectionSupportsOven(section))
                    continue;
                var sectionData = state.sectionsData[section.SectionId];
                PlaceRoomsFromPool(sectionData.OvenRoomsPool, 1, RoomPlacementMode.AddLeaf, section.SectionId);
            }

            var sceneSectionData = state.sectionsData["mapdata_scenes"];
            // Placed after everything else, these rooms circle the fullest version of the map
            // bounds.
            PlaceRoomsFromPool(sceneSectionData.IsolatedRoomsPool, -1, RoomPlacementMode.Isolated, "mapdata_scenes");
        }
        
        /// <summary>
        /// True only while a game is running and one narrative flag reads active.
        /// </summary>
        public bool HasDoubleSecretRoomPerk()
        {
            var value_active = DorvinoGame.CurrentGame != null && DorvinoGame.CurrentGame.Narrative.GetQuestFlag("secret_perk_dumb", "perk_status") == "active";
            return value_active;
        }

        /// <summary>
        /// Draws maxRooms rooms at random, or the whole pool for -1, removing each and queuing its
        /// build; the pool needs at least maxRooms rooms. The draw happens now, while placement
        /// waits until the command runs.
        /// </summary>
        void PlaceRoomsFromPool(RoomPool pool, int maxRooms, RoomPlacementMode placementMode, string sectionId)
        {
            if (maxRooms == -1)
            {
                maxRooms = pool.Count;
            }

            for (int i = 0; i < maxRooms; i++)
            {
                var roomIndex = state.RandomInt(pool.Count);
                var room = pool.ExtractAtIndex(roomIndex);
                AddSpawnRoomCommand(room, placementMode, sectionId);
            }
        }

        private bool SectionSupportsOven(MapData.MapSection section)
        {
            // Ovens are used only when the section has at least one secondary or filler quest
            // configured.
            int deadEndsTotal = section.SecondaryQuests.Count + section.FillerQuests.Count;
            return deadEndsTotal > 0;
        }

        private void AddSpawnRoomCommand(RoomData room, RoomPlacementMode placementMode, string sectionId)
        {
            this.commands.Add(new MapGenBuildRoomCommand(room, placementMode, sectionId));
            // Isolated rooms are counted at queue time, so every isolated command divides the ring
            // by the final count.
            if (placementMode == RoomPlacementMode.Isolated)
            {
                state.isolatedRoomsCount += 1;
            }
        }

        void InstantiateQuests()
        {
            this.commands.Add(new MapGenInstantiateQuestsCommand(rootTransform));
        }

        void InstantiateRoads()
        {
            this.commands.Add(new MapGenInstantiateRoadsCommand(rootTransform));
        }

        void InstantiateFloorsAndBorders()
        {
            this.commands.Add(new MapGenInstantiateFloorsCommand(rootTransform));
            this.commands.Add(new MapGenInstantiateBordersCommand(rootTransform));
        }

        /// <summary>
        /// Draws placed rooms, both bounding boxes and roads, then lets the next pending command
        /// draw its preview.
        /// </summary>
        public void Visualize()
        {
            if (this.state != null)
            {
                foreach (var room in this.state.spawnedRooms)
                {
                    MapGeneratorDebug.DrawRoomGizmos(room);
                }

                MapGeneratorDebug.DrawRect(this.state.mapBoundingBox.center, Color.blue,
                    this.state.mapBoundingBox.size);
                MapGeneratorDebug.DrawRect(this.state.mapCameraRegionBounds.center, Color.cyan,
                    this.state.mapCameraRegionBounds.size);

                foreach (var road in this.state.spawnedRoads)
                {
                    MapGeneratorDebug.DrawRoad(road);
                }
            }

            if (this.commands != null && this.commands.Count > 0)
            {
                var command = this.commands[0];
                command.Visualize(this.state, input);
            }
        }
    }
}
