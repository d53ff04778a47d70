/*
 * Creates the player when level generation completes and moves entities between spawn points on
 * room changes. OnUpdate drains LevelGenerationCompleted and TransitionToAnotherRoom. The first
 * event spawns the player from ZaldezoPrefab and registers it with the GameState on the same
 * object. It can also restore saved data, then places the player at the start spawn point and
 * enables every behaviour tree and state machine. The second runs a coroutine that transitions the
 * camera out, relocates the entity, waits a few frames and transitions back in. Every placement
 * stops movement, makes ProCamera2D follow only that entity and announces the spawn point
 * activation.
 */
using System.Collections;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.StateMachines;

namespace dorvino.code.game.gameplay
{
    class LevelRuntime : DorvinoSystem
    {
        [Header("Drag zaldezo here")]
        public GameObject ZaldezoPrefab;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+SpawnPoints.Values")]
        public string SpawnPointName;

        /// <summary>
        /// Number of WaitForEndOfFrame yields between moving the entity and starting the camera's
        /// in-transition. With 3, the fade-in begins after three frame ends.
        /// </summary>
        const int DelayedFrames = 3;

        //cache references
        GameState gameState;

        DorvinoBusSystem.FrameEventCallback LevelLoaded_cb;
        DorvinoBusSystem.FrameEventCallback ChangingRoomsHandler_cb;

        /// <summary>
        /// Reader name for this system's persistent event queues.
        /// </summary>
        string UniqueName = "level_runtime_data";

        protected override void OnStart()
        {
            // The handlers are assigned before base.OnStart. GameState is read from the same
            // GameObject, so both components must sit on one object or AddPlayer will fail.
            LevelLoaded_cb = LevelLoaded;
            ChangingRoomsHandler_cb = ChangingRoomsHandler;

            base.OnStart();
            gameState = GetComponent<GameState>();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            DorvinoBusSystem events = Globals.Instance.Events;
            events.ProcessPersistentEvents(DorvinoEvents.LevelGenerationCompleted, UniqueName, LevelLoaded_cb);
            events.ProcessPersistentEvents(DorvinoEvents.TransitionToAnotherRoom, UniqueName, ChangingRoomsHandler_cb);
        }

        void LevelLoaded(DorvinoEventArgs eventArgs)
        {
            OnLevelLoaded(eventArgs);
        }

        void ChangingRoomsHandler(DorvinoEventArgs eventArgs)
        {
            // The event must carry TransitionToAnotherRoomEventArgs, because the result of the as
            // cast is used without a check.
            var transitionEventData = eventArgs as TransitionToAnotherRoomEventArgs;

            var spawnPoint = GetSpawnPoint(transitionEventData.SpawnPointName);

            // The move runs as a coroutine so that it happens between the camera's out and in
            // transitions.
            StartCoroutine(MoveEntityToSpawnPoint(transitionEventData.Entity, spawnPoint));
        }

        IEnumerator MoveEntityToSpawnPoint(Entity entity, SpawnPoint spawnPoint)
        {
            var camera = Globals.Instance.InGameCamera;

            var camTrans = camera.GetComponent<DorvinoCameraTransition>();
            // Waits for the out-transition before relocating, so the jump happens while the scene
            // is transitioned out.
            yield return camTrans.TransitionOutOfScene();

            PlaceEntityAtSpawnPoint(entity, spawnPoint);

            for (var i = 0; i < DelayedFrames; i++)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return camTrans.TransitionIntoScene();
        }

        /// <summary>
        /// Resolves the id with the same fallbacks as GetSpawnPoint, so an unknown id still yields
        /// some spawn point.
        /// </summary>
        public static void PlaceEntityAtSpawnPoint(Entity entity, string spawnPointId)
        {
            SpawnPoint spawnPoint = GetSpawnPoint(spawnPointId);
            PlaceEntityAtSpawnPoint(entity, spawnPoint);
        }

        public static void PlaceEntityAtSpawnPoint(Entity entity, SpawnPoint spawnPoint)
        {
            // Teleports the entity. StopMovement runs only when the entity has MovementData.
            entity.transform.position = spawnPoint.transform.position;

            MovementData movement = entity.GetComponent<MovementData>();
            if (movement)
            {
                movement.StopMovement();
            }

            // Targets must be replaced before CenterOnTargets runs, otherwise the camera would
            // centre on the previous targets.
            AddZaldezoToProCamera(entity.gameObject);

            MoveCameraToZaldezo(entity.gameObject);

            Entity spawnPointEntity = spawnPoint.GetComponent<Entity>();
            // SpawnPointActivated is posted to the spawn point's own entity when it has one, and
            // always globally.
            if (spawnPointEntity)
                spawnPointEntity.PostSelfEvent(DorvinoEvents.SpawnPointActivated, new EntityRefEventArgs() { entity = entity });
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.SpawnPointActivated, new EntityRefEventArgs() { entity = entity });

            // Every placement also posts MagicItemChanged with a null MagicItemId.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.MagicItemChanged, new MagicItemChangedEventArgs() { MagicItemId = null });
        }

        /// <summary>
        /// Centres ProCamera2D on whatever targets it currently holds, so AddZaldezoToProCamera
        /// must run first.
        /// </summary>
        static void MoveCameraToZaldezo(GameObject zaldezo)
        {
            Camera inGameCamera = Globals.Instance.InGameCamera;
            ProCamera2D proCamera2D = inGameCamera.GetComponent<ProCamera2D>();

            proCamera2D.CenterOnTargets();
        }

        /// <summary>
        /// Removes all existing camera targets first, so the camera then follows only this object.
        /// </summary>
        static void AddZaldezoToProCamera(GameObject zaldezo)
        {
            Camera inGameCamera = Globals.Instance.InGameCamera;
            ProCamera2D proCamera2D = inGameCamera.GetComponent<ProCamera2D>();

            proCamera2D.RemoveAllCameraTargets();
            proCamera2D.AddCameraTarget(zaldezo.transform);
        }

        static SpawnPoint GetSpawnPoint(string id)
        {
            // Searches the whole scene on each call. An empty result only logs a warning and
            // continues to the fallbacks.
            GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");
            if (spawnPoints.Length == 0)
            {
                DorvinoDebug.LogWarning("No SpawnPoints present");
            }

            // Starting fallback is the first tagged object's SpawnPoint, which is null if that
            // object has no such component.
            SpawnPoint fallbackSpawnPoint = spawnPoints.Length > 0 ? spawnPoints[0].GetComponent<SpawnPoint>() : null;

            foreach (var spawnPointGO in spawnPoints)
            {
                SpawnPoint spawnPoint = spawnPointGO.GetComponent<SpawnPoint>();
                if (spawnPoint == null)
                {
                    continue;
                }
                if (spawnPoint.Name == id)
                {
                    return spawnPoint;
                }

                // An exact match returns at once. Otherwise the last "LevelStart" seen replaces
                // the fallback. With points [A, LevelStart, B], id "B" returns B and id "C"
                // returns LevelStart.
                if (spawnPoint.Name == "LevelStart")
                {
                    fallbackSpawnPoint = spawnPoint;
                }
            }

            DorvinoDebug.LogWarning($"Spawn point {id} not found! You must add it to a room. Trying Fallback");
            if (fallbackSpawnPoint != null)
            {
                return fallbackSpawnPoint;
            }

            DorvinoDebug.LogError("Desired SpawnPoint not found! Creating new one!");
            // Built at the world origin with its own Entity component, so the PostSelfEvent in
            // placement still has an entity to target.
            GameObject fallbackGo = new GameObject("fallback_spawn_point");
            fallbackGo.AddComponent<Entity>();
            SpawnPoint spawnPointComp = fallbackGo.AddComponent<SpawnPoint>();
            spawnPointComp.Name = "LevelStart";
            spawnPointComp.ShowMinimap = false;

            return spawnPointComp;
        }

        /// <summary>
        /// eventArgs is null-tolerant here: RestorePlayerData returns early on null, so no saved
        /// data is restored.
        /// </summary>
        void OnLevelLoaded(DorvinoEventArgs eventArgs = null)
        {
            GameObject zaldezo = CreateZaldezo();
            Entity entity = zaldezo.GetComponent<Entity>();

            // The player is registered first, so its index is set and NewPlayerSpawned is posted
            // before data restore and placement.
            gameState.AddPlayer(zaldezo.GetComponent<PlayerReference>());

            RestorePlayerData(zaldezo, eventArgs);

            var startSpawnPoint = GetStartSpawnPoint();

            PlaceEntityAtSpawnPoint(entity, startSpawnPoint);

            // Behaviour trees and state machines are switched on only after the player exists and
            // has been placed.
            EnableAllBehaviourTrees();

            Globals.NewLevelLoaded = true;
        }

        void RestorePlayerData(GameObject playerGO, DorvinoEventArgs eventArgs)
        {
            if (eventArgs == null)
                return;
            Entity e = playerGO.GetComponent<Entity>();

            if (e == null)
                return;

            // A non-null eventArgs must be LevelGenerationCompletedEventArgs, because the as-cast
            // result is read without a check.
            var led = eventArgs as LevelGenerationCompletedEventArgs;
            if (led.RecreatePlayerData)
            {
                DorvinoGame.CurrentGame.Player.RestorePlayerData(e);
            }
        }

        SpawnPoint GetStartSpawnPoint()
        {
            // A null or empty current spawn point from the map transition means "LevelStart".
            string debugStartSpawnPoint = DorvinoGame.CurrentGame.MapTransition.CurrentSpawnPoint;
            if (string.IsNullOrEmpty(debugStartSpawnPoint))
            {
                debugStartSpawnPoint = "LevelStart";
            }
            var startSpawnPoint = GetSpawnPoint(debugStartSpawnPoint);
            return startSpawnPoint;
        }

        GameObject CreateZaldezo()
        {
            // The prefab is spawned under this object. Its "cursor" and "cursor_trail" children
            // must exist and are reparented here, so they no longer follow the player's transform.
            GameObject zaldezo = ZaldezoPrefab.Spawn(transform);
        
            Transform cursor = zaldezo.transform.Find("cursor");
            cursor.transform.SetParent(transform);

            Transform cursor_trail = zaldezo.transform.Find("cursor_trail");
            cursor_trail.transform.SetParent(transform);

            return zaldezo;
        }

        private void EnableAllBehaviourTrees()
        {
            // Each tagged entity may have a BehaviourTreeOwner, an FSMOwner, both or neither; only
            // the components present are enabled.
            List<Entity> allBTs = Globals.Instance.EntityStore.GetEntitiesWithTag("behaviour_tree_owner");
            foreach (var entity in allBTs)
            {
                BehaviourTreeOwner btOwner = entity.GetComponent<BehaviourTreeOwner>();
                if (btOwner != null)
                    btOwner.enabled = true;

                FSMOwner stateMachineOwner = entity.GetComponent<FSMOwner>();
                if (stateMachineOwner != null)
                    stateMachineOwner.enabled = true;
            }
        }
    }
}
