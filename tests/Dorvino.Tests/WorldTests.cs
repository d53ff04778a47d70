// The world: map generation (MapBuilder -> MapGenerator -> room commands -> border grid), pathfinding
// (DorvinoPathfinder grids over Physics2D colliders, PathfinderBehaviour on an entity), enemy behaviour
// tasks run by a behaviour tree on an entity, and player input (Rewired -> PlayerController).
using System;
using System.Collections.Generic;
using System.Linq;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.game.map_generation;
using dorvino.code.game.pathfinding;
using Pathfinding;
using Assets.code.game.nodecanvas.action_tasks;
using dorvino.code.game.nodecanvas.action_tasks;
using dorvino.code.game.nodecanvas.actiontasks;
using dorvino.code.game.nodecanvas.conditiontasks;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using ParadoxNotion;
using Rewired;
using Spine;
using Spine.Unity;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.gameplay;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;
using Start;
using UnityEngine;
using Xunit;

namespace Dorvino.Tests
{
    public class WorldTests
    {
        public WorldTests()
        {
            EngineLoop.Reset();
            Environment.SetEnvironmentVariable("DORVINO_DATA", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "world_" + Guid.NewGuid().ToString("N")));
        }

        // ---------------------------------------------------------------- map generation

        private static MapBuilder Builder(MapData map, int seed)
        {
            GameObject go = new GameObject("map");
            go.SetActive(false);
            MapBuilder builder = CombatFixture.Add<MapBuilder>(go);
            builder.Seed = seed;
            builder.GenerationTime = MapBuilder.GenerationTimeOptions.GlobalsInstance;
            builder.InstantiateRooms = builder.InstantiateBorders = builder.InstantiateRoads = true;
            builder.FallbackMapData = map;
            go.SetActive(true);
            return builder;
        }

        // Runs frames until the builder posts LevelGenerationCompleted; returns the rooms and the grid
        // of the minimap event posted before it.
        private static (List<SpawnedRoom> rooms, GenerateMinimapEventArgs grid, Bounds bounds) Generate(List<(uint id, DorvinoEventArgs args)> posted)
        {
            Assert.True(EngineLoop.RunUntil(() => posted.Any(e => e.id == DorvinoEvents.LevelGenerationCompleted), 3000), "the map was not generated");
            var done = (LevelGenerationCompletedEventArgs)posted.Single(e => e.id == DorvinoEvents.LevelGenerationCompleted).args;
            var grid = (GenerateMinimapEventArgs)posted.Single(e => e.id == DorvinoEvents.GenerateMinimap).args;
            return (done.SpawnedRooms, grid, done.LevelBounds);
        }

        private static QuestData[] StandardQuests()
        {
            return new[]
            {
                WorldFixture.Quest("q_main", "main", ("m_root", RoomLinkType.Root, null), ("m_branch", RoomLinkType.Branch, "m_root")),
                WorldFixture.Quest("q_side", "side", ("s_root", RoomLinkType.Root, null), ("s_after", RoomLinkType.After, "s_root")),
                WorldFixture.Quest("q_fill_a", "filler", ("f_a", RoomLinkType.Root, null)),
                WorldFixture.Quest("q_fill_b", "filler", ("f_b", RoomLinkType.Root, null)),
            };
        }

        private static Rect RoomRect(SpawnedRoom r) => new Rect(r.Position - r.Room.Size * 0.5f, r.Room.Size);

        // The map builder generates, from a seed, a layout where the main quest sits on the critical path
        // between the requested rooms, every picked quest is placed whole, rooms do not overlap, and every
        // room can be walked to from the first one over the cells the border grid left walkable.
        [Theory]
        [InlineData(1)]
        [InlineData(7)]
        [InlineData(2024)]
        public void MapBuilderLaysOutConnectedRoomsFromSeed(int seed)
        {
            WorldFixture.RegisterPack(StandardQuests());
            var posted = WorldFixture.Record(WorldFixture.Globals(WorldFixture.Pack));
            Builder(WorldFixture.Map(1, 1, "side"), seed);

            var (rooms, minimap, bounds) = Generate(posted);

            // main root, side quest and one filler on the chain, plus the leaves of both quests
            Assert.Equal(5, rooms.Count);
            Assert.Equal(rooms.Count, rooms.Select(r => r.Room.RoomId).Distinct().Count());
            Assert.Contains("m_branch", rooms.Select(r => r.Room.RoomId));
            Assert.Contains("s_after", rooms.Select(r => r.Room.RoomId));
            Assert.Equal(2, rooms.Single(r => r.Room.RoomId == "m_root").CriticalPathIndex);
            Assert.Equal(new[] { 1, 2, 3 }, rooms.Where(r => r.Room.LinkType == RoomLinkType.Root).Select(r => r.CriticalPathIndex).OrderBy(i => i));
            // a branch hangs off its parent's path position; an After room at or past it
            Assert.Equal(2, rooms.Single(r => r.Room.RoomId == "m_branch").CriticalPathIndex);
            int sideIndex = rooms.Single(r => r.Room.RoomId == "s_root").CriticalPathIndex;
            Assert.True(rooms.Single(r => r.Room.RoomId == "s_after").CriticalPathIndex >= sideIndex);

            for (int i = 0; i < rooms.Count; i++)
            {
                for (int j = i + 1; j < rooms.Count; j++)
                {
                    Assert.False(RoomRect(rooms[i]).Overlaps(RoomRect(rooms[j])), rooms[i].Room.RoomId + " overlaps " + rooms[j].Room.RoomId);
                }
            }

            // every room reachable over walkable cells from the first room
            MapGridData grid = minimap.MinimapGridData;
            Func<int, int, bool> walkable = (x, y) => x >= 0 && y >= 0 && x < grid.SizeX && y < grid.SizeY
                && (grid[x, y] == MapCellType.Walkable || grid[x, y] == MapCellType.WalkableClean);
            MapGridHelpers.WorldToGrid(minimap.MapBounds, rooms[0].Position, out int sx, out int sy);
            var seen = new HashSet<(int, int)> { (sx, sy) };
            var open = new Queue<(int, int)>(seen);
            while (open.Count > 0)
            {
                var (x, y) = open.Dequeue();
                foreach (var (nx, ny) in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) })
                {
                    if (walkable(nx, ny) && seen.Add((nx, ny)))
                    {
                        open.Enqueue((nx, ny));
                    }
                }
            }
            foreach (SpawnedRoom room in rooms)
            {
                MapGridHelpers.WorldToGrid(minimap.MapBounds, room.Position, out int x, out int y);
                Assert.True(seen.Contains((x, y)), room.Room.RoomId + " cannot be reached");
            }

            Assert.Equal(bounds, minimap.MapBounds);
            Assert.Equal(seed, DorvinoGame.CurrentGame.MapTransition.SelectedSeed);
        }
            // ---------------------------------------------------------------- pathfinding

        // The level's pathfinding system (A* host + DorvinoPathfinder) and one generated room of 20 x 12
        // around the origin, announced as the map builder announces it.
        private static DorvinoBusSystem PathfindingLevel(bool announceLevel = true)
        {
            LayerMask.SetLayerName(8, "EnvironmentBox");
            LayerMask.SetLayerName(9, "EnvironmentGap");
            LayerMask.SetLayerName(10, "Hitable_Environment");
            LayerMask.SetLayerName(11, "Characters");
            DorvinoBusSystem bus = WorldFixture.Globals();
            GameObject pathfinding = new GameObject("pathfinding");
            pathfinding.AddComponent<AstarPath>();
            CombatFixture.Add<DorvinoPathfinder>(pathfinding);
            if (announceLevel)
            {
                var room = new SpawnedRoom { Room = new RoomData { RoomId = "room", Size = new Vector2(20, 12), Exits = new List<RoomExitData>() }, Position = Vector2.zero };
                bus.PostPersistentEvent(DorvinoEvents.LevelGenerationCompleted, new LevelGenerationCompletedEventArgs { SpawnedRooms = new List<SpawnedRoom> { room } });
            }
            return bus;
        }

        // A wall across the straight line between the enemy and its target, open above and below.
        private static BoxCollider2D Wall(string layer)
        {
            GameObject wall = new GameObject("wall");
            wall.layer = LayerMask.NameToLayer(layer);
            BoxCollider2D box = wall.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1, 8);
            return box;
        }

        // The same wall as a rock prefab holds it, spawned from its pool into a room that stands 10 units right.
        private static BoxCollider2D Rock()
        {
            GameObject prefab = EngineLoop.Prefab(new GameObject("rock"));
            prefab.layer = LayerMask.NameToLayer("EnvironmentBox");
            prefab.AddComponent<BoxCollider2D>().size = new Vector2(1, 8);
            CombatFixture.Add<Entity>(prefab);
            CombatFixture.Add(prefab, typeof(PathfinderBehaviour).Assembly.GetType("dorvino.code.game.behaviours.RockLogic", true));
            prefab.CreatePool(1);
            GameObject room = new GameObject("room");
            room.transform.position = new Vector3(10, 0, 0);
            return prefab.Spawn(room.transform, new Vector3(-10, 0, 0)).GetComponent<BoxCollider2D>();
        }

        // An entity that follows paths (with the given follower, or the walking one), with the components its path
        // follower requires.
        private static void Mover(GameObject go, Type follower = null)
        {
            CombatFixture.Add<Entity>(go);
            CombatFixture.Add<Seeker>(go);
            CombatFixture.Add<MovementData>(go);
            CombatFixture.Add<CharacterState>(go);
            CombatFixture.Add(go, follower ?? typeof(PathfinderBehaviour));
        }

        private static PathfinderBehaviour Walker(Vector2 at, List<Path> paths)
        {
            GameObject enemy = new GameObject("enemy");
            enemy.transform.position = at;
            Mover(enemy);
            PathfinderBehaviour walker = enemy.GetComponent<PathfinderBehaviour>();
            enemy.GetComponent<Seeker>().pathCallback += paths.Add;
            return walker;
        }

        // An enemy told to go to a point behind a wall gets, from the grids the pathfinding system built
        // for the generated room, a path that goes around the wall when it stands on one of the
        // environment layers, straight through when it does not, and it is steered along that path.
        [Theory]
        [InlineData("EnvironmentBox", true)]
        [InlineData("Hitable_Environment", true)]
        [InlineData("Characters", false)]
        public void EnemyPathGoesAroundEnvironmentObstacles(string layer, bool blocks)
        {
            PathfindingLevel();
            Wall(layer);
            var paths = new List<Path>();
            PathfinderBehaviour walker = Walker(new Vector2(-5, 0), paths);
            EngineLoop.RunFrames(2);

            walker.PathfindingTarget = new Vector2(5, 0);
            EngineLoop.RunFrames(2);

            Path path = Assert.Single(paths);
            Assert.False(path.error);
            Assert.Equal(new Vector3(5, 0, 0), path.vectorPath.Last());
            Assert.Equal(blocks, path.vectorPath.Any(p => Mathf.Abs(p.y) > 4));
            Assert.DoesNotContain(path.vectorPath, p => blocks && Mathf.Abs(p.x) < 1f && Mathf.Abs(p.y) < 4.5f);
            Vector2 toNext = ((Vector2)(path.vectorPath.First(p => Vector2.Distance(p, walker.transform.position) >= walker.NextWaypointDistance) - walker.transform.position)).normalized;
            Assert.Equal(toNext, walker.GetComponent<MovementData>().InputDirection);
        }

        // When an obstacle goes away and the game posts its bounds, the pathfinding system rescans that
        // area, and the next path (after the repath delay) goes straight through it. A rock of a room
        // does this itself when it is destroyed, and goes back to its pool.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RemovedObstacleFreesThePathAfterGridUpdate(bool rock)
        {
            PathfindingLevel();
            BoxCollider2D wall = rock ? Rock() : Wall("EnvironmentBox");
            var paths = new List<Path>();
            PathfinderBehaviour walker = Walker(new Vector2(-5, 0), paths);
            EngineLoop.RunFrames(2);
            walker.PathfindingTarget = new Vector2(5, 0);
            EngineLoop.RunFrames(2);
            Assert.Contains(paths.Last().vectorPath, p => Mathf.Abs(p.y) > 4);

            if (rock)
            {
                wall.GetComponent<Entity>().PostSelfEvent(DorvinoEvents.Destroyed);
            }
            else
            {
                Bounds bounds = wall.bounds;
                wall.enabled = false;
                DorvinoEventsHelper.UpdatePathfindingGrid(bounds);
            }
            EngineLoop.RunUntil(() => paths.Count > 1, 200);

            Assert.Equal(2, paths.Count);
            Assert.All(paths.Last().vectorPath, p => Assert.True(Mathf.Abs(p.y) < 1f));
        }

        // A flyer heads straight for the object it follows, wherever that object has gone since it was set.
        [Fact]
        public void FlyerHeadsForWhereItsTargetObjectIsNow()
        {
            WorldFixture.Globals();
            GameObject crow = new GameObject("crow");
            Mover(crow, typeof(PathfinderBehaviour).Assembly.GetType("dorvino.code.game.behaviours.PathfinderFlyingBehaviour", true));
            PathfinderBehaviour flyer = crow.GetComponent<PathfinderBehaviour>();
            GameObject hero = new GameObject("hero");
            hero.transform.position = new Vector3(3, 0, 0);
            EngineLoop.RunFrame();

            flyer.PathfindingObjectTarget = hero;
            hero.transform.position = new Vector3(0, 3, 0);
            EngineLoop.RunFrame();

            Assert.Equal(Vector2.up, crow.GetComponent<MovementData>().InputDirection);
        }

        // The giant hen that its guardian sends aside gets up, walks to its spot (here the one it sits on), sits
        // there and tells the guardian, whose quest is then done.
        [Fact]
        public void HenSentAsideByItsGuardianCompletesTheGuardiansQuest()
        {
            PathfindingLevel();
            GameObject worldItem = EngineLoop.Prefab(new GameObject("world_item"));
            CombatFixture.Add<Entity>(worldItem);
            Globals.Content.Items.WorldItemTemplate = worldItem;
            GameObject guardian = new GameObject("guardian");
            CombatFixture.Add<Entity>(guardian);
            CombatFixture.Add<GiantHenGuardian>(guardian);
            var guardianHeard = new List<uint>();
            guardian.GetComponent<Entity>().RegisterForEvents((id, args) => guardianHeard.Add(id));
            GameObject hen = new GameObject("giant_hen");
            hen.SetActive(false);
            hen.transform.position = new Vector3(-5, 0, 0);
            Mover(hen);
            hen.AddComponent<CircleCollider2D>();
            SkeletonData skeleton = new SkeletonData { name = "giant_hen" };
            foreach (string animation in new[] { "idle", "sitting_on_ground", "sitting_idle", "getting_on_feet" })
            {
                skeleton.AddAnimation(animation, 0.5f);
            }
            CombatFixture.Add<SkeletonAnimation>(hen).skeletonDataAsset = SkeletonDataAsset.CreateRuntimeInstance(skeleton);
            CombatFixture.Add<AnimationPlayback>(hen);
            CombatFixture.Add<GiantHen>(hen);
            GameObject spot = new GameObject("hen_spot");
            spot.transform.position = hen.transform.position;
            CombatFixture.Add<GiantHenNPC>(hen).HenDestination = spot;
            hen.SetActive(true);
            EngineLoop.RunFrames(2);

            guardian.GetComponent<GiantHenGuardian>().Trigger("move_chicken");
            EngineLoop.RunUntil(() => guardianHeard.Contains(DorvinoEvents.ChickenReachedDestination), 120);

            Assert.Contains(DorvinoEvents.ChickenReachedDestination, guardianHeard);
        }

        // With no grid for the level (nothing announced it), the path request fails: the enemy gets no
        // steering and does not report reaching its target.
        [Fact]
        public void FailedPathLeavesEnemyStill()
        {
            DorvinoBusSystem bus = PathfindingLevel(announceLevel: false);
            var paths = new List<Path>();
            PathfinderBehaviour walker = Walker(new Vector2(-5, 0), paths);
            var selfEvents = new List<uint>();
            walker.Entity.RegisterForEvents((id, args) => selfEvents.Add(id));
            EngineLoop.RunFrames(2);

            walker.PathfindingTarget = new Vector2(5, 0);
            EngineLoop.RunFrames(3);

            Assert.True(Assert.Single(paths).error);
            Assert.Equal(Vector2.zero, walker.GetComponent<MovementData>().InputDirection);
            Assert.DoesNotContain(DorvinoEvents.ReachedTarget, selfEvents);
        }
            // ---------------------------------------------------------------- enemy behaviour tasks

        private static GameObject Hero(Vector2 at)
        {
            GameObject hero = new GameObject("hero");
            hero.SetActive(false);
            hero.transform.position = at;
            hero.layer = LayerMask.NameToLayer("Characters");
            CombatFixture.Add<Entity>(hero);
            CombatFixture.Add<MovementData>(hero);
            hero.AddComponent<CircleCollider2D>().radius = 0.5f;
            hero.SetActive(true);
            return hero;
        }

        // An enemy as its prefab holds it: an entity that follows paths, with a blackboard and the
        // behaviour tree: look for a target; then face it when within 2 units, else go to it.
        private static (GameObject enemy, Blackboard bb) Enemy(Vector2 at, float delayBehind, List<Path> paths)
        {
            GameObject enemy = new GameObject("enemy");
            enemy.SetActive(false);
            enemy.transform.position = at;
            Mover(enemy);
            enemy.GetComponent<Seeker>().pathCallback += paths.Add;
            Blackboard bb = enemy.AddComponent<Blackboard>();
            bb.AddVariable<GameObject>("target", null);

            var look = new LookForTarget
            {
                SearchRadius = 12f,
                TargetLayer = (LayerMask)LayerMask.GetMask("Characters"),
                EnvironmentLayer = (LayerMask)LayerMask.GetMask("EnvironmentBox"),
                Target = new BBParameter<GameObject> { name = "target" },
                DelayForSpottingBehind = delayBehind,
            };
            var near = new DistanceToEnemy { checkType = CompareMethod.LessThan, distance = 2f };
            var face = new FaceEnemy { Enemy = new BBParameter<GameObject> { name = "target" } };
            var go = new GoToTarget { Target = new BBParameter<GameObject> { name = "target" }, Timeout = 0.5f };
            var tree = ScriptableObject.CreateInstance<BehaviourTree>();
            tree.primeNode = new Sequencer
            {
                children =
                {
                    new ActionNode(look),
                    new Selector { children = { new Sequencer { children = { new ConditionNode(near), new ActionNode(face) } }, new ActionNode(go) } },
                }
            };
            enemy.AddComponent<BehaviourTreeOwner>().behaviour = tree;
            enemy.SetActive(true);
            return (enemy, bb);
        }

        // The enemy's tree spots a visible hero in range and sends the enemy after it by path; a hero
        // within 2 units is faced instead of walked to; a hero behind a wall is not spotted at all.
        [Theory]
        [InlineData(4f, false, true, true)]
        [InlineData(-3.5f, false, true, false)]
        [InlineData(4f, true, false, false)]
        public void EnemyTreeSpotsHeroAndClosesIn(float heroX, bool wall, bool spotted, bool walks)
        {
            PathfindingLevel();
            if (wall)
            {
                Wall("EnvironmentBox");
            }
            GameObject hero = Hero(new Vector2(heroX, 0));
            var paths = new List<Path>();
            var (enemy, bb) = Enemy(new Vector2(-5, 0), 0f, paths);

            EngineLoop.RunFrames(5);

            Assert.Equal(spotted ? hero : null, bb.GetValue<GameObject>("target"));
            Assert.Equal(walks, paths.Count > 0);
            if (walks)
            {
                Assert.Equal(hero.transform.position, paths[0].vectorPath.Last());
            }
            if (spotted && !walks)
            {
                Assert.Equal(Vector2.right, enemy.GetComponent<MovementData>().InputDirection);
            }
        }

        // A hero standing behind the enemy (the enemy faces away from it) is only spotted after the
        // enemy's spotting delay has passed.
        [Fact]
        public void HeroBehindEnemyIsSpottedAfterDelay()
        {
            PathfindingLevel();
            GameObject hero = Hero(new Vector2(-9, 0));
            var paths = new List<Path>();
            var (enemy, bb) = Enemy(new Vector2(-5, 0), 0.5f, paths);
            enemy.GetComponent<MovementData>().Facing = Vector2.right;

            EngineLoop.RunFrames(3, 0.1f);
            Assert.Null(bb.GetValue<GameObject>("target"));

            EngineLoop.RunFrames(6, 0.1f);
            Assert.Equal(hero, bb.GetValue<GameObject>("target"));
            Assert.NotEmpty(paths);
        }
            // ---------------------------------------------------------------- player input and movement

        // The level runtime as a static scene holds it (game state, spawn point) with the hero's prefab;
        // the level announced as generated makes the runtime spawn the hero and register it as player 0.
        private static GameObject SpawnHero()
        {
            DorvinoBusSystem bus = WorldFixture.Globals();
            GameObject cursor = EngineLoop.Prefab(new GameObject("cursor"));
            CombatFixture.Add<Entity>(cursor);
            CombatFixture.Add<SpriteRenderer>(cursor);
            CombatFixture.Add<CursorBehaviour>(cursor);
            GameObject circle = EngineLoop.Prefab(new GameObject("trail_circle"));
            CombatFixture.Add<SpriteRenderer>(circle);
            GameObject trail = EngineLoop.Prefab(new GameObject("cursor_trail"));
            CombatFixture.Add<Entity>(trail);
            StartScenes.Set(Add(trail, "dorvino.code.game.behaviours.CursorTrail"), "CursorTrailCircle", circle);
            GameObject prefab = EngineLoop.Prefab(new GameObject("zaldezo"));
            CombatFixture.Add<Entity>(prefab);
            CombatFixture.Add<PlayerReference>(prefab);
            CombatFixture.Add<InputData>(prefab);
            CombatFixture.Add<MovementData>(prefab);
            CombatFixture.Add<AnimationPlayback>(prefab);
            Add(prefab, "dorvino.code.game.combat.ZaldezoCombatMoves");
            PlayerController controller = CombatFixture.Add<PlayerController>(prefab);
            controller.CursorPrefab = cursor;
            controller.CursorTrailPrefab = trail;
            StartScenes.Set(prefab.GetComponent<CombatMoves>(), "CombatMovesMap", ScriptableObject.CreateInstance<ZaldezoCombatMovesMap>());
            CombatFixture.Add<CharacterStats>(prefab);
            CombatFixture.Add<PlayerSprint>(prefab);

            GameObject level = new GameObject("level");
            level.SetActive(false);
            CombatFixture.Add<GameState>(level);
            Component runtime = Add(level, "dorvino.code.game.gameplay.LevelRuntime");
            StartScenes.Set(runtime, "ZaldezoPrefab", prefab);
            GameObject spawn = new GameObject("spawn_point");
            spawn.SetActive(false);
            spawn.tag = "SpawnPoint";
            spawn.transform.position = new Vector3(3, 2, 0);
            CombatFixture.Add<Entity>(spawn);
            StartScenes.Set(Add(spawn, "dorvino.code.game.components.SpawnPoint"), "Name", "LevelStart");
            level.SetActive(true);
            spawn.SetActive(true);

            bus.PostPersistentEvent(DorvinoEvents.LevelGenerationCompleted, new LevelGenerationCompletedEventArgs { SpawnedRooms = new List<SpawnedRoom>(), RecreatePlayerData = false });
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<PlayerController>() != null, 10));
            // the controller waits out its map-switch delay before reading input
            EngineLoop.RunFrames(3);
            return UnityEngine.Object.FindObjectOfType<PlayerController>().gameObject;
        }

        private static Component Add(GameObject go, string typeName)
        {
            return CombatFixture.Add(go, typeof(Globals).Assembly.GetType(typeName, true));
        }

        // The stick, read through Rewired for player 0, sets the spawned hero's movement direction:
        // past the dead zone it is the stick's direction, inside it nothing.
        [Theory]
        [InlineData(1f, 0f, 1f, 0f)]
        [InlineData(0.6f, -0.6f, 0.70710677f, -0.70710677f)]
        [InlineData(0.3f, 0.2f, 0f, 0f)]
        public void StickMovesSpawnedHero(float x, float y, float dirX, float dirY)
        {
            GameObject hero = SpawnHero();
            Assert.Equal(new Vector3(3, 2, 0), hero.transform.position);

            ReInput.SetAxis(0, "Move Horizontally", x);
            ReInput.SetAxis(0, "Move Vertically", y);
            EngineLoop.RunFrame();

            MovementData movement = hero.GetComponent<MovementData>();
            Assert.Equal(dirX, movement.InputDirection.x, 4);
            Assert.Equal(dirY, movement.InputDirection.y, 4);
        }

        // Once the stick is let go the last direction is kept for a few frames (the input gravity),
        // then the hero stops.
        [Fact]
        public void ReleasedStickKeepsDirectionBriefly()
        {
            GameObject hero = SpawnHero();
            MovementData movement = hero.GetComponent<MovementData>();
            ReInput.SetAxis(0, "Move Horizontally", -1f);
            EngineLoop.RunFrame();
            ReInput.SetAxis(0, "Move Horizontally", 0f);

            EngineLoop.RunFrames(4);
            Assert.Equal(Vector2.left, movement.InputDirection);
            EngineLoop.RunFrames(6);
            Assert.Equal(Vector2.zero, movement.InputDirection);
        }

        // Pressing Dodge asks the hero's combat moves for a dodge, except near an interaction prompt when
        // playing on a joystick (there the button is the prompt's).
        [Theory]
        [InlineData(false, false, true)]
        [InlineData(true, false, true)]
        [InlineData(true, true, false)]
        public void DodgeButtonRequestsDodge(bool nearPrompt, bool joystick, bool dodges)
        {
            GameObject hero = SpawnHero();
            if (joystick)
            {
                ReInput.ConnectJoystick();
            }
            hero.GetComponent<PlayerController>().IsNearPrompt = nearPrompt;
            var requested = new List<string>();
            hero.GetComponent<Entity>().RegisterForEvents((id, args) =>
            {
                if (id == DorvinoEvents.CombatMoveRequested)
                {
                    requested.Add(((ZaldezoCombatMoveChangingEventArgs)args).CombatMoveAction);
                }
            });

            ReInput.SetButton(0, "Dodge", true);
            EngineLoop.RunFrame();
            ReInput.SetButton(0, "Dodge", false);
            EngineLoop.RunFrames(2);

            Assert.Equal(dodges ? new[] { "Dodge" } : new string[0], requested);
            Assert.Equal(dodges ? 1u : 0u, hero.GetComponent<InputData>().LastButtonPressedId);
        }
    }
}
