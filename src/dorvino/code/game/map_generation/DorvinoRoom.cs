/*
 * A room in the generated map: a trigger box that tracks when the player enters or leaves and
 * posts those events, reframes the ProCamera2D camera for combat, and pays out a reward once its
 * encounter is cleared. Entering caches the default camera size and records the quest visit.
 * UseCombatCamera adds the room's own camera target and smoothing, and LastEnemyKilled,
 * OnPlayerDied or UseDefaultCamera take them away again. Map generation uses the exit helpers to
 * snap exits to the room edge, turn them into RoomExitData, and place secret rooms, tiny houses or
 * chests on free exits. A few context-menu tools fill in rewards and clear border boxes while
 * editing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.content;
using dorvino.code.game.utils;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace dorvino.code.game.map_generation
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class DorvinoRoom : DorvinoBehaviour
    {
        public RoomLinkType LinkType;
        public DorvinoRoom LinkParent;
        public List<RoomObject> ListOfObjectsInRoom;
        public Vector2 Size;
        public bool enableAdditionalBlockersOnEnter;
        [Header("Camera Variables")]
        public bool ChangeCameraOrthoSize;
        public float CameraOrthoSize = 5f;
        public bool AddRoomToProCamera = true;
        public float ProCameraXSmoothness = 0.5f;
        public float ProCameraYSmoothness = 0.5f;
        public float RoomInfluence = 1f;
        /// <summary>
        /// Scaling and clamp bounds used by GetDynamicCamSize to turn the room diagonal into an
        /// orthographic size.
        /// </summary>
        private float SmartCamSizeModifier = 0.5f;
        private float SmartCamMinCap = 6.5f;
        private float SmartCamMaxCap = 8.0f;
        
        [Header("Reward Variables")]
        public GameObject RoomRewardVFX;
        public GameObject RoomReward;
        public Transform RewardLocation;
        
        public float MinionsLocationRadius = 5.0f;
        [Header("Spawn Minions Locations")]
        public GameObject FallbackForMinionsLocation;
        
        // the quest we are a part of, if it exists
        private string ParentQuestId;

        private Transform encounterCenter;
        
        /// <summary>
        /// Shared by every room, and replaced with a new list on each SpawnDeadEndObject call.
        /// </summary>
        private static List<DorvinoContent> deadEndassets;

        public bool CanZaldezoAttack = true;
        
        /// <summary>
        /// -1 means nothing has been cached yet; CacheDefaultCameraSize only writes while it still
        /// holds -1.
        /// </summary>
        private float cachedCameraSize = -1;
        private CameraTarget cameraTarget;
        /// <summary>
        /// Gates LastEnemyKilled and OnPlayerDied, so only the room the player is standing in
        /// reacts to those global events.
        /// </summary>
        private bool PlayerEnteredRoom;
        private float cachedFollowX;
        private float cachedFollowY;
        private bool isFirstEnter = true;
        private bool isZaldezoInside;
        
        private const string SceneCenter = "room_center";
        
        private DorvinoBusSystem.FrameEventCallback LastEnemyKilled_cb;
        private DorvinoBusSystem.FrameEventCallback OnPlayerDied_cb;

        private CombatEncounter combatEncounter;

        /// <summary>
        /// The order matters: GetEnvironmentString returns the first of these tags that the quest
        /// has.
        /// </summary>
        private string[] environmentTags = new string[]
        {
            "swamp",
            "creepy_forest",
            "forest",
            "farms",
            "winter",
            "corrupted_forest"
        };
        
        [HideInInspector] public string UniqueName = string.Empty;

        public void SetQuestId(string questId)
        {
            ParentQuestId = questId;
        }

        public void SetRoomId(string roomId)
        {
            UniqueName = roomId;
        }

		private void Start()
		{
			// The instance ID is added so that rooms given the same id through SetRoomId still get
			// distinct persistent-event keys. SetRoomId must therefore run before Start, or the
			// suffix is lost.
			UniqueName = UniqueName + "_" + GetInstanceID();
            encounterCenter = transform.Find(SceneCenter);
			BoxCollider2D box = GetComponent<BoxCollider2D>();

            // If the room has no "room_center" child, one is created at the trigger box's world
            // center, and the combat camera targets it.
            if (encounterCenter == null)
            {
	            encounterCenter = new GameObject(SceneCenter).transform;
	            encounterCenter.transform.SetParent(transform);
	            encounterCenter.transform.position = (Vector3)box.offset + box.transform.position;
            }
            
            // The collider has to be a trigger for OnTriggerEnter2D/OnTriggerExit2D to fire.
            box.isTrigger = true;

            // The delegates are cached once so Update can pass the same instances every frame.
            LastEnemyKilled_cb = LastEnemyKilled;
            OnPlayerDied_cb = OnPlayerDied;
		}

		private RoomExitData ConvertExitToExitData(RoomExit exit)
        {
	        // Keeps the exit's position along its wall but pins the perpendicular axis to the room
	        // edge. For example, with Size (20,10) and a North exit at relative (3,4), the offset
	        // becomes (3,5,0).
	        Vector3 offset = exit.transform.position - this.transform.position;
	        
	        Direction directionOfexit = exit.Direction;
            switch (directionOfexit)
            {
	            case Direction.North:
		            offset.y = Size.y * 0.5f;
		            break;
	            case Direction.East:
		            offset.x = Size.x * 0.5f;
		            break;
	            case Direction.South:
		            offset.y = -Size.y * 0.5f;
		            break;
	            case Direction.West:
		            offset.x = -Size.x * 0.5f;
		            break;
            }
            
            RoomExitData exitData = new RoomExitData
			{
				Direction = exit.Direction,
				Type = exit.Type,
				Offset = offset
			};
            
            return exitData;
        }

        /// <summary>
        /// This moves the exit's transform, where ConvertExitToExitData only computes the same
        /// snapped offset. Only its world position changes.
        /// </summary>
        private void SnapExitToSize(RoomExit exit)
        {
	        Vector3 offset = exit.transform.position - transform.position;
	        
	        switch (exit.Direction)
	        {
		        case Direction.North:
			        offset.y = Size.y * 0.5f;
			        break;
		        case Direction.East:
			        offset.x = Size.x * 0.5f;
			        break;
		        case Direction.South:
			        offset.y = -Size.y * 0.5f;
			        break;
		        case Direction.West:
			        offset.x = -Size.x * 0.5f;
			        break;
	        }

	        exit.transform.position = transform.position + offset;
        }

        void Update()
        {
	        // Polls the persistent event queue each frame, keyed by this room's UniqueName, so a
	        // cleared encounter or player death reaches the callbacks below.
	        if (Globals.Instance != null)
	        {
		        Globals.Instance.Events.ProcessPersistentEvents( DorvinoEvents.CombatEncounterCleared, UniqueName, LastEnemyKilled_cb );
	        	Globals.Instance.Events.ProcessPersistentEvents( DorvinoEvents.PlayerDied, UniqueName, OnPlayerDied_cb );
	        }
        }

		[ContextMenu("Process Exits")]
        public void ProcessExits()
        {
            RoomExit[] exits = transform.GetComponentsInChildren<RoomExit>(true);

            foreach (RoomExit exit in exits)
	        {
		        SnapExitToSize(exit);
	        }
        }
        
        public List<RoomExitData> GatherExits()
        {
	        // make room exits into RoomExitData objects
	        List<RoomExitData> rExitData = new List<RoomExitData>();
	        
	        RoomExit[] exits = transform.GetComponentsInChildren<RoomExit>(true);
	        foreach (RoomExit exit in exits)
	        {
		        rExitData.Add(ConvertExitToExitData(exit));
	        }
	        
	        return rExitData;
        }
        
        /// <summary>
        /// Draws exits at random and stops on the first one that isn't South. After 20 draws it
        /// returns the last draw, which may still be a South exit.
        /// </summary>
        MapGenRoomExit GetNonSouthernExit(List<MapGenRoomExit> exitsToSearch)
        {
	        MapGenRoomExit exit;
	        int iter = 0;
	        // ensure we don't get a South exit for this
	        do
	        {
		        exit = exitsToSearch[Random.Range(0, exitsToSearch.Count)];
		        iter++;
	        }
	        while (exit.ExitData.Direction == Direction.South && iter < 20);

	        return exit;
        }

        public void AddSecretRoomEntrance(List<MapGenRoomExit> freeExits, bool isExtraRoom = false)
        {
	        MapGenRoomExit exit = GetNonSouthernExit(freeExits);
	        if (exit == null)
	        {
		        DorvinoDebug.LogError("Suitable exit to use for secret room not found. Not spawning a secret room in this map.");
		        return;
	        }
	        
	        TagList tags = new TagList();
	        tags.AddTag("portal");
	        tags.AddTag("secret_room");
	        tags.AddTag(GetEnvironmentString());

	        // The spawn point starts at the exit's edge offset and is pulled half a unit back into
	        // the room, opposite to the exit's direction.
	        Vector3 newPosition = Vector3.zero;
	        newPosition = new Vector3(exit.ExitData.Offset.x, exit.ExitData.Offset.y);

	        switch (exit.ExitData.Direction)
	        {
		        case Direction.West:
			        newPosition += Vector3.right / 2;
			        break;
		        case Direction.East:
			        newPosition += Vector3.left / 2;
			        break;
		        case Direction.North:
			        newPosition += Vector3.down / 2;
			        break;
		        case Direction.South:
			        newPosition += Vector3.up / 2;
			        break;
	        }

	        // West entrances are mirrored by SpawnDeadEndObject, which flips the x scale of the
	        // spawned object's first child.
	        bool flipEntrance = exit.ExitData.Direction == Direction.West;
	        GameObject spawnedSecretRoom = SpawnDeadEndObject(tags, newPosition, flipEntrance, isExtraRoom);
	        // Turns off dialogue on the first CombatEncounter under this room once a secret
	        // entrance has been requested.
	        CombatEncounter encounter = GetComponentInChildren<CombatEncounter>();

	        if (encounter)
	        {
		        encounter.disableDialogue = true;
	        }
        }

        public bool IsCombatRoom()
        {
	        // Both checks assume a DorvinoQuest exists among the parents. Without one, the QuestTags
	        // access throws.
	        var questTags = GetComponentInParent<DorvinoQuest>().QuestTags;
	        var isCombatRoom = questTags.HasTag("combat");
	        return isCombatRoom;
        }
        
        public bool IsTreasureRoom()
        {
	        var questTags = GetComponentInParent<DorvinoQuest>().QuestTags;
	        var isTreasureRoom = questTags.HasTag("treasure");
	        return isTreasureRoom;
        }

        public void SpawnTinyHouse(List<MapGenRoomExit> freeExits)
        {
	        MapGenRoomExit exit = GetNonSouthernExit(freeExits);

	        TagList tags = new TagList();
	        tags.AddTag("tiny_house");

	        Vector3 newPosition = Vector3.zero;
	        
	        // offset so that it doesn't appear on the exit
	        var exits = GatherExits();
	        foreach (var e in exits)
	        {
				newPosition = new Vector3(exit.ExitData.Offset.x, exit.ExitData.Offset.y);
	        }
	        // Scaling toward the room center by 0.85 keeps the object off the exit itself. An
	        // offset of (10,2) becomes (8.5,1.7).
	        Vector3 positionToSpawn = newPosition * 0.85f;
	        SpawnDeadEndObject(tags, positionToSpawn, false, false );
        }
        
        public void SpawnDeadEndChest(List<MapGenRoomExit> freeExits)
        {
	        MapGenRoomExit exit = GetNonSouthernExit(freeExits);

	        TagList tags = new TagList();
	        tags.AddTag("dead_end_chest");

	        Vector3 newPosition = Vector3.zero;
	        
	        // offset so that it doesn't appear on the exit
	        var exits = GatherExits();
	        foreach (var e in exits)
	        {
		        newPosition = new Vector3(exit.ExitData.Offset.x, exit.ExitData.Offset.y);
	        }
	        Vector3 positionToSpawn = newPosition * 0.85f;
	        SpawnDeadEndObject(tags, positionToSpawn, false, false);
        }

        public string GetEnvironmentString()
        {
	        // Rooms without a DorvinoQuest parent have no environment, and the empty string goes
	        // on as the tag in AddSecretRoomEntrance.
	        if (GetComponentInParent<DorvinoQuest>() == null)
	        {
		        return string.Empty;
	        }
	        TagList questTags = GetComponentInParent<DorvinoQuest>().QuestTags;
	        
	        for (int i = 0; i < environmentTags.Length; i++)
	        {
		        if (questTags.HasTag(environmentTags[i]))
		        {
			        return environmentTags[i];
		        }
	        }

	        return string.Empty;
        }

        GameObject SpawnDeadEndObject(TagList tags, Vector3 position, bool flipEntrance = false, bool isExtraSecretEntrance = false)
        {
	        GameObject spawnedObject = null;
	        deadEndassets = new List<DorvinoContent>();
	        
	        // Fills the list with content that carries all the given tags, with rarity between
	        // VeryCommon and VeryRare.
	        Globals.Content.Creatures.GetAssetsList(deadEndassets, tags, null, Rarity.VeryCommon, Rarity.VeryRare);

	        if (deadEndassets.Count > 0)
	        {
		        DorvinoContent roomCandidate = deadEndassets[Random.Range(0, deadEndassets.Count)];
		        // The template loads asynchronously. Parenting, placement, flipping and portal
		        // rewiring all happen inside the callback, once loading has finished.
		        roomCandidate.LoadTemplateAsync((loadedTemplate =>
				        {
					        if (loadedTemplate == null)
					        {
						        return;
					        }

					        spawnedObject = Instantiate(loadedTemplate);
				         	if (spawnedObject != null)
				         	{
				         		spawnedObject.transform.SetParent(transform);
						        spawnedObject.transform.localPosition = position;
						        
						        if (flipEntrance)
						        {
							        spawnedObject.transform.GetChild(0).localScale = new Vector3(-1, 1, 1);
						        }

						        // An extra secret entrance has its spawn point and portal target
						        // renamed so they link to the "ExtraSecretRoomInside" spawn point
						        // and not the default pair.
						        if (isExtraSecretEntrance)
						        {
							        spawnedObject.GetComponentInChildren<SpawnPoint>().Name = "ExtraSecretRoomOutside";
							        Portal portal = spawnedObject.GetComponentInChildren<Portal>();
							        portal.TargetSpawnPoint = "ExtraSecretRoomInside";
						        }
					        }
				        }));
	        }	
	        return spawnedObject;
        }
        
        public void CacheDefaultCameraSize()
        {
	        if (cachedCameraSize != -1)
	        {
		        return;
	        }

	        cachedCameraSize = Globals.Instance.InGameCamera.orthographicSize;
        }

        /// <summary>
        /// The encounter is stored before the close-up check so that OnTriggerExit2D can still test
        /// whether combat is running when no camera change was made.
        /// </summary>
        public void UseCombatCamera(CombatEncounter combatEnc)
		{
			combatEncounter = combatEnc;
			if (DorvinoGame.MetaData.Settings.UseCloseUpCamera)
			{
				return;
			}
			if (ChangeCameraOrthoSize)
			{
				float newSize = GetDynamicCamSize();
				ChangeCameraZoom(newSize);
			}

			if (AddRoomToProCamera)
			{
				AddProCameraTarget(encounterCenter);
			}
		}

		private float GetDynamicCamSize()
		{
			float width = Size.x;
			float height = Size.y;
			// Half the room diagonal, halved again, then clamped to [6.5, 8]. Size (20,10) gives
			// 5.59, clamped up to 6.5. Size (26,10) gives 6.96, used as is. Size (30,20) gives
			// 9.01, clamped down to 8.
			float zoomLevel = Mathf.Sqrt((width * width) + (height * height)) / 2;
			zoomLevel *= SmartCamSizeModifier;
			float newSize = Mathf.Clamp(zoomLevel, SmartCamMinCap, SmartCamMaxCap);
			return newSize;
		}

        public void UseDefaultCamera()
        {
			// Goes back to the size cached on first entry. After this, AddRoomToProCamera is
			// false, so later UseCombatCamera and OnPlayerDied calls no longer touch the camera
			// target.
			if (ChangeCameraOrthoSize)
			{
				ChangeCameraZoom(cachedCameraSize);	
			}
			RemoveCameraTarget(cameraTarget);
			
	        if (AddRoomToProCamera)
	        {
				AddRoomToProCamera = false;
			}
		}
		
		void OnTriggerEnter2D(Collider2D other)
		{
			if (other.tag != "Player")
				return;
			
			PlayerEnteredRoom = true;
			CacheDefaultCameraSize();
			// Quest history is only recorded when SetQuestId gave this room a quest.
			if (!string.IsNullOrEmpty(ParentQuestId))
			{
				DorvinoGame.CurrentGame.HistoryTracker.RecordLevelQuest(ParentQuestId, "");
			}
			
			// send public event
			Globals.Instance.Events.PostPersistentEvent( DorvinoEvents.PlayerEnteredRoom, new DorvinoRoomArgs { Room = this } );
			
			isZaldezoInside = true;
			
			// send room's event
            entity.PostSelfEvent( DorvinoEvents.PlayerEnteredRoom, null );
            
            // Additional blockers on all child encounters are raised only on the first entry,
            // never on later ones.
            if (isFirstEnter)
            {
	            isFirstEnter = false;
	            if (enableAdditionalBlockersOnEnter)
	            {
		            foreach (CombatEncounter encounter in GetComponentsInChildren<CombatEncounter>())
		            {
			            encounter.ForceRaiseAdditionalBlockers();
		            }
	            }
            }

            // In rooms with CanZaldezoAttack off, magic and tools are disabled on entry.
            // OnTriggerExit2D calls the same method with its defaults (true, true) to re-enable
            // them.
            if (!CanZaldezoAttack)
            {
	            RestrictIvansAttacks(other, false, false);
            }
        }

        void RestrictIvansAttacks(Collider2D other, bool canUseMagic = true, bool canUseTools = true)
        {
	        // The collider's object needs both an Entity and a PlayerController; otherwise nothing
	        // changes.
	        Entity entity = other.GetComponent<Entity>();
	        if (entity == null)
	        {
		        return;
	        }
	        
	        PlayerController playerController = entity.GetComponent<PlayerController>();
	        if (playerController == null)
	        {
		        return;
	        }
	        
	        playerController.CanZaldezoUseMagic = canUseMagic;
	        playerController.CanZaldezoUseTools = canUseTools;
        }

		private void DisableAnyExtraCamTargets()
		{
			
			var proCam = Globals.Instance.InGameCamera.GetComponent<ProCamera2D>();
			// Iterates backwards so that removing entries doesn't skip the next target. Only
			// targets whose transform name contains "_zaldezo" are kept.
			for (int i = proCam.CameraTargets.Count - 1; i >= 0; i--)
			{
				if (!proCam.CameraTargets[i].TargetTransform.name.Contains("_zaldezo"))
				{
					proCam.CameraTargets.Remove(proCam.CameraTargets[i]);
				}
			}
		}

        public bool IsZaldezoInsideThisRoom()
        {
	        return isZaldezoInside;
        }

		void OnTriggerExit2D( Collider2D other )
		{
			if (other.tag != "Player")
				return;

			PlayerEnteredRoom = false;
			// Extra camera targets are stripped only when the room had a combat encounter and it
			// isn't in combat at the moment of leaving.
			if(combatEncounter && !combatEncounter.IsDuringCombat)
			{
				DisableAnyExtraCamTargets();
			}

			if (!CanZaldezoAttack)
			{
				RestrictIvansAttacks(other);
			}
			
			isZaldezoInside = false;
			
			// send public event
			Globals.Instance.Events.PostPersistentEvent( DorvinoEvents.PlayerExitedRoom, new DorvinoRoomArgs { Room = this } );
			
			// send room's event
			entity.PostSelfEvent( DorvinoEvents.PlayerExitedRoom, null );
		}
		
        private void AddProCameraTarget(Transform targetObject)
        {
	        ProCamera2D proCamera = Globals.Instance.InGameCamera.GetComponent<ProCamera2D>();
	        
	        // verify we do not already have this target
	        foreach (var camTarget in proCamera.CameraTargets)
	        {
		        if (camTarget.TargetTransform == targetObject)
		        {
			        return;
		        }
	        }
	        
	        cameraTarget = new CameraTarget();
	        cameraTarget.TargetTransform = targetObject;
	        cameraTarget.TargetInfluence = RoomInfluence;
	        proCamera.CameraTargets.Add(cameraTarget);
            
            // The camera's current smoothness is saved before the room's values are applied;
            // RemoveCameraTarget eases back to these saved values.
            cachedFollowX = proCamera.HorizontalFollowSmoothness;
            cachedFollowY = proCamera.VerticalFollowSmoothness;
            SetNewSmoothValues(proCamera,  ProCameraXSmoothness, ProCameraYSmoothness);
        }

        void SetNewSmoothValues(ProCamera2D proCamera, float xValue, float yValue)
        {
	        proCamera.HorizontalFollowSmoothness = xValue;
	        proCamera.VerticalFollowSmoothness = yValue;
        }

        private IEnumerator ChangeProCameraSmoothness(ProCamera2D proCamera, float targetX, float targetY)
        {
	        // Waits one frame, then eases from whatever smoothness is set at that moment to the
	        // target over one second of UI time.
	        yield return null;
			// parameters
			float transitionDuration = 1.0f;  // transition duration in seconds
			
			// initialize variables
			float elapsedTime = 0.0f;
			float currentValueX = proCamera.HorizontalFollowSmoothness;
			float currentValueY = proCamera.VerticalFollowSmoothness;
			
			// smooth transition loop
			while (elapsedTime < transitionDuration)
			{ 
				// interpolate between current and target smoothness
				float progress = elapsedTime / transitionDuration;
				float newValueX = Mathf.Lerp(currentValueX, targetX, progress);
				float newValueY = Mathf.Lerp(currentValueY, targetY, progress);
				
				SetNewSmoothValues(proCamera, newValueX, newValueY);
				
				// update elapsed time and wait for the next frame
				elapsedTime += DorvinoTime.GetElapsedUITime();
				yield return null;
			}
			
			// make sure exact target values are set at the end of the transition
			SetNewSmoothValues(proCamera, targetX, targetY);
        }

        private void RemoveCameraTarget(CameraTarget camTarget)
        {
	        if (camTarget == null)
	        {
		        return;
	        }
	        
	        ProCamera2D proCamera = Globals.Instance.InGameCamera.GetComponent<ProCamera2D>();
	        for (int i = 0; i < proCamera.CameraTargets.Count; i++)
	        {
		        if (camTarget.TargetTransform == proCamera.CameraTargets[i].TargetTransform)
		        {
			        proCamera.CameraTargets.RemoveAt(i);
		        }
	        }

	        // A PlayerMoveAndLock inside the room keeps its own cached camera targets, and
	        // matching entries are dropped there too so they aren't restored later.
	        PlayerMoveAndLock playerControl = GetComponentInChildren<PlayerMoveAndLock>();
	        if(playerControl != null)
	        {
		        for (int i = 0; i < playerControl.cachedCameraTargets.Count; i++)
		        {
			        if (camTarget.TargetTransform == playerControl.cachedCameraTargets[i].TargetTransform)
			        {
				        playerControl.cachedCameraTargets.RemoveAt(i);
			        }
		        }
			}
	        
	        StartCoroutine(ChangeProCameraSmoothness(proCamera, cachedFollowX, cachedFollowY));
        }

        void ChangeCameraZoom(float newSize)
        {
	        Camera cam = Globals.Instance.InGameCamera;
	        ProCamera2D proCamera = cam.GetComponent<ProCamera2D>();
	        // The new size is eased in over 1 second using EaseInOut.
	        proCamera.UpdateScreenSize(newSize ,1, EaseType.EaseInOut );
        }

        public void LastEnemyKilled( DorvinoEventArgs eventArgs )
        {
	        if (!PlayerEnteredRoom)
	        {
		        return;
	        }
	          
	        // Undoes the combat zoom and camera target. It then clears ChangeCameraOrthoSize so
	        // that later UseCombatCamera or UseDefaultCamera calls don't change the zoom again.
	        if (ChangeCameraOrthoSize)
	        {
		        ChangeCameraZoom(cachedCameraSize);	
	        }
	        
	        RemoveCameraTarget(cameraTarget);
	        
	        // reset. only need to do once
	        ChangeCameraOrthoSize = false;
            StartCoroutine(SpawnReward());
        }
        
        public void OnPlayerDied( DorvinoEventArgs eventArgs )
        {
	        if (PlayerEnteredRoom)
	        {
		        if (AddRoomToProCamera)
		        {
			        RemoveCameraTarget(cameraTarget);
		        }
	        }
        }

        private IEnumerator SpawnReward()
        {
	        if (RoomReward != null)
	        {
		        // Falls back to the room's own transform when no reward location is set.
		        Transform rewardTrans = RewardLocation == null ? transform : RewardLocation;
		        
		        RoomReward.Spawn(rewardTrans, Vector3.zero);

		        if (RoomRewardVFX != null)
		        {
			        RoomRewardVFX.Spawn(rewardTrans, Vector3.zero);
			        // The 0.4-second wait comes after both spawns, and no step follows it.
			        yield return new WaitForSeconds(0.4f);
		        }
	        }
        }

        /// <summary>
        /// Climbs from source to the nearest DorvinoRoom, which may be source's own object, and
        /// then returns the first T among that room's descendants, inactive ones included. It
        /// returns null if source is in no room.
        /// </summary>
        public static T GetComponentInSameRoom<T>(Transform source) where T : MonoBehaviour
        {
	        DorvinoRoom room = source.GetComponentInParent<DorvinoRoom>();
	        if (room == null)
	        {
		        return null;
	        }
	        
	        T component = room.transform.GetComponentInChildren<T>(true);
	        return component;
        }
        
        public static DorvinoRoom GetParentRoom(Transform source)
        {
	        return source.GetComponentInParent<DorvinoRoom>();
        }

        public Rect GetRekt()
        {
            Vector3 origin = transform.position;
	        // A rectangle centered on the room, one unit smaller than Size on each axis. Size
	        // (20,10) at the origin gives x -10, y -5, width 19, height 9.
	        return new Rect(origin.x - Size.x / 2, transform.position.y - Size.y / 2, Size.x - 1, Size.y - 1);
        }
        
        private bool IsNearExits(Transform block, RoomExit[] exits)
        {
	        foreach (var exit in exits)
	        {
		        // True when the block is within 6 world units of any exit.
		        if (Vector2.Distance(block.position, exit.transform.position) < 6)
		        {
			        return true;
		        }
	        }
	        
	        return false;
        }

        [ContextMenu("Setup Rewards")]
        private void CollectRewards()
        {
	        // An editor tool: it copies the reward prefabs from the scene's "room_reward_utility"
	        // object and adds a "reward_location" child under the room.
	        GameObject combatRewardSetup = GameObject.Find("room_reward_utility");
	        CombatRoomRewardUtility cr = combatRewardSetup.GetComponent<CombatRoomRewardUtility>();
	        RoomRewardVFX = cr.RoomRewardVFX;
	        RoomReward = cr.RoomReward;
	        GameObject rewardLocation = Instantiate(new GameObject(), transform);
	        rewardLocation.name = "reward_location";
	        RewardLocation = rewardLocation.transform;
        }

        [ContextMenu("Cleanup Borders")]
        public void CleanupBorders()
        {
            var layout = GetComponent<RoomLayout>();
            MapGridData gridData = layout.LayoutGrid;
            // Grid coordinates are computed against bounds centered on zero with the layout's
            // size, matching the boxes' local positions.
            Bounds bounds = new Bounds(Vector3.zero, layout.Size);
            Transform boxes = TransformDeepChildExtension.FindDeepChild(transform, "boxes");

            // Deletions are collected and done after the loop, so removing children can't shift
            // the indexes still being walked.
            List<GameObject> toDelete = new();
            for (int i = 0; i < boxes.childCount; i++)
            {
                Transform child = boxes.GetChild(i);

                Vector2 pos = child.transform.localPosition;
                BoxCollider2D collider = child.GetComponent<BoxCollider2D>();
                
                if (collider == null)
                {
                    continue;
                }

                float size = collider.size.x;
                // Box colliders are treated as squares of collider.size.x cells, starting from
                // their lower-left corner.
                Vector2 lowerLeft = pos - Vector2.one * size * 0.5f;
                MapGridHelpers.WorldToGridComputed(bounds, lowerLeft, out int colX, out int rowZ);
    
                // A box counts as a border box when its square reaches or passes any grid edge.
                // With SizeX 10, a size-2 box at column 8 qualifies because 8+2 >= 10.
                if (colX < 0 || rowZ < 0 || colX + size >= gridData.SizeX || rowZ + size >= gridData.SizeY)
                {
                    for (int x = 0; x < size; x++)
                    {
                        for (int z = 0; z < size; z++)
                        {
                            int nextX = colX + x;
                            int nextZ = rowZ + z;
                            
                            // Only the cells inside the grid become walls. For a size-2 box at
                            // column 9 with SizeX 10, column 9 is marked and column 10 is skipped.
                            if (nextX >= gridData.SizeX || nextZ >= gridData.SizeY || nextX < 0 || nextZ < 0)
                            {
                                continue;
                            }
                            
                            gridData[nextX, nextZ] = MapCellType.Wall;
                        }
                    }

                    toDelete.Add(child.gameObject);
                }
            }

            foreach (var o in toDelete)
            {
                // The true argument lets DestroyImmediate remove objects that belong to assets,
                // which this edit-time tool may meet.
                DestroyImmediate(o, true);
            }
        }
    }
}
