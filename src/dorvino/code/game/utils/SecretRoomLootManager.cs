/*
 * Runs a secret room's loot. Update polls persistent events under a per-instance key. The first
 * SecretRoomPortalFound event clears earlier spawns, then either spawns a chest holding a
 * weighted-random loot config or scatters that loot, and adds a rune pillar and any active perk
 * drops. A TransitionToAnotherRoom event through a portal aimed at this cave's spawn point rewires
 * the cave's own portal to lead back to where the player came from, and can recenter the camera
 * after a delay. Chest and pillar are parented under a treasure_holder child so ResetRoom can
 * destroy them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;


namespace dorvino.code.game.utils {
	public class SecretRoomLootManager : MonoBehaviour {
		[Header("Loot Drops")]

		public LootDropConfig rareLoot;
		public LootDropConfig goodLoot;
		public LootDropConfig normalLoot;

		[Header("Extra Perks")]

		public LootDropConfig secretTreasurePerkDrop;

		public LootDropConfig secretFlightPerkDrop;

		[Header("Locations")]

		public GameObject chest;

		public Transform scatteredSpawnLocation;

		public Transform chestSpawnLocation;

		[Range(0, 100)]
		public int rareLootRangeChance = 1;

		[Range(0, 100)]
		public int goodLootRangeChance = 20;

		[Range(0, 100)]
		public int normalLootRangeChance = 79;

		public Transform cameraTeleportCenter;

		public bool useCamInfluenceAsTarget;

		private string UniqueName;
		private Transform spawnedLootParent;

		public GameObject runePillar;
		public Transform runePillarSpawnLocation;

		public float waitForCamHijack = 0.5f;

		public bool isExtraCave = false;

		private SpawnPoint caveSpawnPoint;
		private bool roomAlreadyDiscovered;

		DorvinoBusSystem.FrameEventCallback SecretRoomDiscovered_cb;
		DorvinoBusSystem.FrameEventCallback StorePortal_cb;

		// Start is called before the first frame update
		void Start() {
			// Appending the instance id gives two rooms with the same object name separate event
			// keys; Update's polling relies on this being set first.
			UniqueName = transform.name + "_" + GetInstanceID().ToString();

			SecretRoomDiscovered_cb = SpawnTreasure;
			StorePortal_cb = StorePortal;

			// Collects the spawned chest and rune pillar for ResetRoom; drops made through
			// DropItems are not reparented by this class.
			spawnedLootParent = new GameObject("treasure_holder").transform;
			spawnedLootParent.parent = transform;

			caveSpawnPoint = GetComponentInChildren<SpawnPoint>();
			CheckForBeingExtraSecretRoom();
		}

		private void CheckForBeingExtraSecretRoom() {
			// Expects a grandparent to exist. Every manager under it is gathered, and when there
			// is more than one, the first found is flagged as extra and its spawn point renamed.
			// Each manager runs this in its own Start, so the same first cave is marked
			// repeatedly.
			var parent = transform.parent.parent;

			var caves = parent.GetComponentsInChildren<SecretRoomLootManager>();
			if(caves.Length > 1) {
				caves[0].isExtraCave = true;
				SpawnPoint spawnpoint =  caves[0].GetComponentInChildren<SpawnPoint>();
				spawnpoint.Name = "ExtraSecretRoomInside";
			}
		}

		// Update is called once per frame
		void Update() {
			if(Globals.Instance != null) {
				// Persistent events are polled every frame under this room's unique key.
				Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.SecretRoomPortalFound, UniqueName, SecretRoomDiscovered_cb);
				Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.TransitionToAnotherRoom, UniqueName, StorePortal_cb);
			}
		}

		void ResetRoom() {
			// Always taking index 0 works because DestroyImmediate removes the child at once,
			// shrinking childCount each pass.
			if(spawnedLootParent.childCount > 0) {
				do {
				        DestroyImmediate(spawnedLootParent.GetChild(0).gameObject);
				} while(spawnedLootParent.childCount > 0);
			}
		}

		void StorePortal(DorvinoEventArgs eventArgs) {
			TransitionToAnotherRoomEventArgs transitionToAnotherRoomEventArgs = eventArgs as TransitionToAnotherRoomEventArgs;
			if(transitionToAnotherRoomEventArgs.PortalUsed == null) {
				return;
			}

			// Only transitions whose portal targets this cave's spawn point are handled; all
			// others are ignored.
			if(transitionToAnotherRoomEventArgs.PortalUsed.GetComponent<Portal>().TargetSpawnPoint != caveSpawnPoint.Name) {
				return;
			}

			// The spawn point under the used portal's parent becomes the return destination.
			string sceneName = transitionToAnotherRoomEventArgs.PortalUsed.parent.GetComponentInChildren<SpawnPoint>().Name;

			string caveSpawnName = GetComponentInChildren<SpawnPoint>().Name;

			// When that resolves to the cave's own spawn point, the destination falls back to the
			// spawn point under the first object tagged SecretRoomPortal.
			if(sceneName == caveSpawnName) {
				var scGo = GameObject.FindGameObjectWithTag("SecretRoomPortal");
				sceneName = scGo.GetComponentInChildren<SpawnPoint>().Name;
			}

			Portal portal = GetComponentInChildren<Portal>();

			// The cave's exit portal now leads to the resolved spawn point.
			portal.TargetSpawnPoint = sceneName;

			if(Globals.Instance && useCamInfluenceAsTarget) {

				StartCoroutine(CenterCamInCaveDelayed());
			}
		}

		IEnumerator CenterCamInCaveDelayed() {
			// After waitForCamHijack seconds, ProCamera2D's targets are cleared so
			// cameraTeleportCenter becomes its only target, and the view snaps onto it.
			yield return new WaitForSeconds(waitForCamHijack);

			// if we have a camera hijack, center it in that
			var camera = Globals.Instance.InGameCamera;
			var proCamera = camera.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
			proCamera.RemoveAllCameraTargets();
			proCamera.AddCameraTarget(cameraTeleportCenter, 1f);
			proCamera.CenterOnTargets();
		}

		[ContextMenu("Simulate Room Discovered")]
		void SimulateEvent() {
			ResetRoom();

			if(UnityEngine.Random.Range(0, 2) == 0) {
				UseChest();
			}
			else {
				UseScatter();
			}

			SpawnRune();

			CheckPerks();
		}

		// we destroy the old spawned treasure and spawn new treasure
		public void SpawnTreasure(DorvinoEventArgs eventArgs) {
			// The persistent event is polled every frame, so this flag limits spawning to once per
			// instance.
			if(roomAlreadyDiscovered) return;
			roomAlreadyDiscovered = true;

			ResetRoom();

			// The integer Range(0, 2) returns 0 or 1, giving chest and scatter equal odds.
			if(UnityEngine.Random.Range(0, 2) == 0) {
				UseChest();
			}
			else {
				UseScatter();
			}

			SpawnRune();

			CheckPerks();
		}

		private void CheckPerks() {
			// Each perk drop happens only when its quest flag reads exactly "active". It drops at
			// the scatter location whether a chest or scatter was chosen.
			string treasurePerkStatus = DorvinoGame.CurrentGame.Narrative.GetQuestFlag("secret_perk_treasure", "perk_status");
			if(treasurePerkStatus == "active") {
				secretTreasurePerkDrop.DropItems(scatteredSpawnLocation.position);
			}

			string flightPerkStatus = DorvinoGame.CurrentGame.Narrative.GetQuestFlag("secret_perk_flight", "perk_status");
			if(flightPerkStatus == "active") {
				secretFlightPerkDrop.DropItems(scatteredSpawnLocation.position);
			}
		}

		private void SpawnRune() {
			// Parenting under treasure_holder lets the next reset remove the pillar.
			GameObject runePillarObj = runePillar.Spawn(runePillarSpawnLocation);
			runePillarObj.transform.parent = spawnedLootParent;
		}

		private void UseChest() {
			LootDropConfig loot = GetLoot();

			GameObject go = chest.Spawn(chestSpawnLocation);
			go.transform.parent = spawnedLootParent;
			Chest chestCom = go.GetComponent<Chest>();
			// In chest mode the chosen config is handed to the chest instead of being dropped
			// here.
			chestCom.loot_config = loot;
		}

		private void UseScatter() {
			LootDropConfig loot = GetLoot();

			loot.DropItems(scatteredSpawnLocation.position);
		}

		private LootDropConfig GetLoot() {
			// Weighted pick: normal covers the first normalLootRangeChance values, good the next
			// goodLootRangeChance, and rare the rest. With the defaults 1, 20 and 79 the sum is
			// 100, so rolls 0–78 give normal, 79–98 give good and 99 gives rare. If all three are
			// zero, the roll is 0 and rareLoot is returned.
			int sum = rareLootRangeChance + goodLootRangeChance + normalLootRangeChance;

			int loot = UnityEngine.Random.Range(0, sum);

			if(loot < normalLootRangeChance) {
				return normalLoot;
			}
			else if(loot < normalLootRangeChance + goodLootRangeChance) {
				return goodLoot;
			}

			// we don't have an else because we have full coverage of the sumed up chances
			return rareLoot;
		}
	}
}
