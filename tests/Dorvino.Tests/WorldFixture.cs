// Builds what the world code (map generation, pathfinding, enemy tasks, player input) looks up beyond
// CombatFixture's global systems: the director and prefab handler of the start scene, the asset pack
// the content library loads (quests, environment) and the map data the map builder falls back to.
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.engine.UI.menus;
using dorvino.code.game.map_generation;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;
using UnityEngine;

namespace Dorvino.Tests
{
    public static class WorldFixture
    {
        public const string Pack = "world_pack";
        public const string Environment = "forest";

        // CombatFixture's globals and game session, with the content library reading the given packs,
        // the in-game camera's ProCamera2D, the director (with the managers it finds in its children)
        // and the prefab handler that initializes the asset bundles. Returns the bus.
        public static DorvinoBusSystem Globals(params string[] packs)
        {
            Globals g = CombatFixture.World();
            g.ContentLibrary.AssetPacks = new List<string>(packs);
            CombatFixture.Add<ProCamera2D>(g.InGameCamera.gameObject);
            GameObject game = Object.FindObjectOfType<DorvinoGame>().gameObject;
            CombatFixture.Add<RaltenexDialogueManager>(Child(game, "raltenex_dialogue"));
            CombatFixture.Add<CharmSelectionManager>(Child(game, "charm_selection"));
            CombatFixture.Add<DorvinoDirector>(game);
            CombatFixture.Add<MandatoryPrefabsHandler>(new GameObject("mandatory_prefabs"));
            return g.Events;
        }

        // Records every persistent event posted on the bus, by id.
        public static List<(uint id, DorvinoEventArgs args)> Record(DorvinoBusSystem bus)
        {
            var posted = new List<(uint, DorvinoEventArgs)>();
            bus.OnPreprocessEvent += (id, args) => posted.Add((id, args));
            return posted;
        }

        // The asset pack the content library loads: its quests and one environment library.
        public static void RegisterPack(params QuestData[] quests)
        {
            ContentLibraryPack pack = ScriptableObject.CreateInstance<ContentLibraryPack>();
            pack.Quests = new QuestLibrary { Quests = new List<QuestData>(quests) };
            pack.CombatMoves = new CombatMovesLibrary { Items = new() };
            pack.Damagers = new DamagersLibrary { Items = new() };
            pack.WeaponSprites = new SpritesLibrary { Items = new() };
            pack.NarrativeIconSprites = new SpritesLibrary { Items = new() };
            EnvironmentAssetsLibrary env = ScriptableObject.CreateInstance<EnvironmentAssetsLibrary>();
            env.environmentTags = new TagList(Environment);
            env.Assets = new();
            env.CellBoxesAssetsLibrary = new();
            pack.EnvironmentAssets = env;
            Resources.Register(Pack + "/" + Pack, pack);
        }

        // A quest of the environment whose rooms are square (side 10) with an exit in the middle of
        // each side.
        public static QuestData Quest(string id, string tag, params (string id, RoomLinkType link, string parent)[] rooms)
        {
            var quest = new QuestData { QuestId = id, QuestTags = new TagList(tag, Environment), PackId = Pack, TemplatePath = id + ".prefab" };
            foreach (var r in rooms)
            {
                quest.Rooms.Add(new RoomData
                {
                    RoomId = r.id, ParentQuestId = id, LinkType = r.link, LinkParentId = r.parent, Size = new Vector2(10, 10),
                    Exits = new List<RoomExitData>
                    {
                        new RoomExitData { Direction = Direction.North, Offset = new Vector2(0, 5) },
                        new RoomExitData { Direction = Direction.East, Offset = new Vector2(5, 0) },
                        new RoomExitData { Direction = Direction.South, Offset = new Vector2(0, -5) },
                        new RoomExitData { Direction = Direction.West, Offset = new Vector2(-5, 0) },
                    }
                });
            }
            return quest;
        }

        // One section: the main quest's root between `before` and `after` critical rooms, plus the
        // secondary quests of the given tags.
        public static MapData Map(int before, int after, params string[] secondaryTags)
        {
            MapData map = ScriptableObject.CreateInstance<MapData>();
            map.EnvironmentTag = new TagList(Environment);
            map.IgnoreLikhoAmbush = true;
            map.ExtraLikhoTags = new TagList();
            map.Scenes = new List<TagList>();
            map.Metrics = new MapMetrics();
            var section = new MapData.MapSection
            {
                SectionId = "main", MainQuest = new TagList("main"), CriticalPathLengthBefore = before, CriticalPathLengthAfter = after,
                SecondaryQuests = new List<TagList>(), FillerQuests = new List<TagListWeighted>(),
            };
            foreach (string tag in secondaryTags)
            {
                section.SecondaryQuests.Add(new TagList(tag));
            }
            map.Sections = new List<MapData.MapSection> { section };
            return map;
        }

        public static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
