/*
 * Runs an oven that can be fixed, destroyed or left neutral; its state is kept in world flags
 * under ovenId and restored in Start. Dialogue drives it through Trigger, whose action string can
 * fix it and make it a teleport beacon, destroy it, drop bread, ore or perk loot, or teleport.
 * Teleporting plays an environment cutscene, may restore willpower through the rest perk and posts
 * a persistent OvenTeleport event. The oven whose ovenId matches picks that event up in OnUpdate
 * and, after two seconds, moves the player and camera to its spawn point. Beacon counts and the
 * rest chance are shared with dialogue through Lua variables.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PixelCrushers.DialogueSystem;
using CharacterInfo = PixelCrushers.DialogueSystem.CharacterInfo;

using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.game.map_generation;
using dorvino.code.game.enums;
using dorvino.code.engine.systems;
using dorvino.code.game.items;

namespace dorvino.code.game.behaviours.dialogue.actors {
    public class OvenBehaviour : DorvinoBehaviour, ITriggeredActor {

        [Header("Functionality")]
        public string ovenId = "hungry_oven_<name>";
        public GameObject dialogueEncounter;
        public float activationSensorRadius = 5.0f;
        public Transform teleportSpawnPoint;
        public Transform lootSpawnPosition;

        /// <summary>
        /// Percent chances compared with Random.Range(0, 100), which returns 0 to 99; 25 lets the
        /// values 0 to 24 succeed, a one-in-four chance.
        /// </summary>
        [Range(0, 100)]
        public float probabilityOfTreasure = 25.0f;
        [Range(0, 100)]
        public float probabilityOfJustice = 50.0f;
        [Range(0, 100)]
        public float probabilityOfRest = 50.0f;
        /// <summary>
        /// Divisor applied to the shared rest probability after each successful rest; 50 with the
        /// default 5 drops to 10, then 2.
        /// </summary>
        [Range(0, 10)]
        public float probabilityDropBetweenUses = 5.0f;
        /// <summary>
        /// Fraction of maximum willpower a rest restores; 0.3 of 200 restores 60.
        /// </summary>
        [Range(0, 1)]
        public float percentageOfWillpowerRecovered = 0.3f;

        [Header("Oven Visuals")]
        public Entity ovenEntity;
        public string idle;
        public string idle_repaired;
        public string idle_destroyed;
        public string transition_repaired;
        public string transition_destroyed;
        public string flare;

        [Header("Extra Perks")]
        public LootDropConfig scaredOvenPerkLoot;
        public LootDropConfig treasureOvenPerkLoot;
        public LootDropConfig justiceOvenPerkLoot;
        public LootDropConfig ovenOreLoot;
    
        private GameObject activationSensorGO;
        private ColliderSensor activationSensor;

        private bool ovenFixed = false;
        private bool ovenIsBeacon = false;

        /// <summary>
        /// Copy of the Lua rest probability, read at each TryToRest call, not the inspector value.
        /// </summary>
        private float actualProbOfRest = 0.0f;
        private DorvinoBusSystem.FrameEventCallback OnTeleport_cb;

        void Start() {
            CheckOvenStatus();

            OnTeleport_cb = OnTeleport;

            //check proximity of Zaldezo to activate this oven
            activationSensorGO = new GameObject("higlight_sensor");
            activationSensorGO.transform.SetParent(gameObject.transform);
            activationSensorGO.transform.localPosition = Vector3.zero;
            activationSensor = activationSensorGO.AddComponent<ColliderSensor>();
            activationSensor.UpdateColliderRadius(activationSensorRadius);
            activationSensor.Owner = entity;

            // Every oven's Start resets these level-wide Lua values, so the beacon counter and
            // rest chance restart whenever an oven starts.
            DialogueLua.SetVariable("OvenBeaconsInLevel", 0);
            DialogueLua.SetVariable("OvenPerkRestProbability", probabilityOfRest);
        }

        public override void OnUpdate() {
            base.OnUpdate();
            if (Globals.Instance) {
                // Persistent OvenTeleport events are processed under this oven's id; OnTeleport
                // still compares the id, so only the destination oven moves the player.
                Globals.Instance.Events.ProcessPersistentEvents(
                    DorvinoEvents.OvenTeleport,
                    ovenId,
                    OnTeleport_cb
                    );
            }
        }
        void OnTeleport(DorvinoEventArgs eventArgs) {
            OvenTeleportArgs args = eventArgs as OvenTeleportArgs;
            if (args.ovenId == ovenId) {
                StartCoroutine(MoveZaldezo());
            }
        }

        /// <summary>
        /// parameters[0] is matched by substring, so one action string can run several branches;
        /// teleport also reads parameters[1] as the destination oven id.
        /// </summary>
        public void Trigger(params string[] parameters) {
            string triggeredAction = parameters[0];

            if (triggeredAction.Contains("set_id")) {
                SetLuaID();
            }

            if (triggeredAction.Contains("destroy")) {
                TransitionToDestroyed();
            }

            if (triggeredAction.Contains("fix")) {
                TransitionToFixed();
                // Fixing through dialogue makes the oven a beacon at once; a fixed oven restored
                // from flags becomes a beacon only on the next SensorEnter.
                SetAsBeacon();
            }

            if (triggeredAction.Contains("teleport")) {
                Teleport(parameters[1]);
            }

            if (triggeredAction.Contains("query_perks")) {
                QueryPerks();
            }

            if (triggeredAction.Contains("give_bread")) {
                DropBread();
                // Random.Range(0, 2) returns 0 or 1, so ore drops on half of give_bread actions;
                // gift_bread drops bread only.
                if (Random.Range(0, 2) > 0) {
                    DropOre();
                }
            }

            if (triggeredAction.Contains("gift_bread")) {
                DropBread();
            }
        }

        /// <summary>
        /// A missing or unrecognised flag falls back to neutral, which also writes neutral into the
        /// flags.
        /// </summary>
        private void CheckOvenStatus() {
            string ovenStatus = DorvinoGame.CurrentGame.WorldFlags.GetFlagState(ovenId);

            if (ovenStatus == "fixed") {
                SetFixed();
            } else if (ovenStatus == "destroyed") {
                SetDestroyed();
            } else {
                SetNeutral();
            }
        }

        [ContextMenu("Test Destroyed")]
        private void TransitionToDestroyed() {
            ovenEntity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs {
                AnimationName = transition_destroyed,
                TimeScale = 1.0f
            });

            SetDestroyed();
        }

        /// <summary>
        /// Also used when loading, so a destroyed oven turns off its dialogue and this component
        /// each time it starts.
        /// </summary>
        private void SetDestroyed() {
            ovenEntity.PostSelfEvent(DorvinoEvents.QueueAnimation, new AnimationChangingEventArgs {
                AnimationName = idle_destroyed,
                Loop = true,
                TimeScale = 1.0f
            });

            DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag(ovenId, "destroyed");
            DisableDialogue();
            this.enabled = false;
        }

        [ContextMenu("Test Fix")]
        private void TransitionToFixed() {
            ovenEntity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs {
                AnimationName = transition_repaired,
                TimeScale = 1.0f
            });

            SetFixed();
        }

        private void SetFixed() {
            ovenEntity.PostSelfEvent(DorvinoEvents.QueueAnimation, new AnimationChangingEventArgs {
                AnimationName = idle_repaired,
                Loop = true,
                TimeScale = 1.0f
            });

            StoreFixedStatus();
        }

        private void StoreFixedStatus() {
            DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag(ovenId, "fixed");
            ovenFixed = true;
        }

        [ContextMenu("Test Set Neutral")]
        private void SetNeutral() {
            ovenEntity.PostSelfEvent(DorvinoEvents.QueueAnimation, new AnimationChangingEventArgs {
                AnimationName = idle,
                Loop = true,
                TimeScale = 1.0f
            });

            DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag(ovenId, "neutral");
        }

        private void SetLuaID() {
            DialogueLua.SetVariable("ThisOvenID", ovenId);
        }

        private void DisableDialogue() {
            dialogueEncounter.SetActive(false);
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId) {
                case DorvinoEvents.SensorEnter:
                    // Entering the sensor sets this oven as the Lua ThisOvenID every time, and
                    // makes a fixed oven a beacon only once.
                    if (ovenFixed && !ovenIsBeacon) {
                        SetAsBeacon();
                    }
                    SetLuaID();

                    break;
            }
        }

        private void SetAsBeacon() {
            ovenIsBeacon = true;
            // Records this oven under oven_beacons and stores its teleport point as x/y; a point
            // at (12.5, -3) is saved as 12.5/-3.
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("oven_beacons", ovenId, "beacon");

            float posX = teleportSpawnPoint.position.x;
            float posY = teleportSpawnPoint.position.y;
            string posXString = posX.ToString();
            string posYString = posY.ToString();
            string locationString = posXString + "/" + posYString;
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag(ovenId, "beacon_location", locationString);

            // Increments the counter reset in Start; the flare plays once and the repaired idle
            // loop is queued after it.
            int beaconsInLevel = DialogueLua.GetVariable("OvenBeaconsInLevel").asInt;
            DialogueLua.SetVariable("OvenBeaconsInLevel", beaconsInLevel + 1);

            ovenEntity.PostSelfEvent(DorvinoEvents.QueueAnimation, new AnimationChangingEventArgs {
                AnimationName = flare,
                Loop = false,
                TimeScale = 1.0f
            });

            ovenEntity.PostSelfEvent(DorvinoEvents.QueueAnimation, new AnimationChangingEventArgs {
                AnimationName = idle_repaired,
                Loop = true,
                TimeScale = 1.0f
            });
        }

        /// <summary>
        /// The cutscene and rest attempt run at this oven; the move itself happens when the
        /// destination oven processes the persistent event.
        /// </summary>
        private void Teleport(string teleportOvenId) {
            PlayOvenCutscene();
            TryToRest();
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.OvenTeleport, new OvenTeleportArgs {
                ovenId = teleportOvenId
            });
        }

        private void PlayOvenCutscene() {

            RaltenexEndCutsceneOptions endCutsceneOptions = new RaltenexEndCutsceneOptions() {
                callbackOnEnd = DorvinoDirector_CutsceneFinished,
                nextState = GameDirectorState.Gameplay,
                nextOverlayState = RaltenexOverlayState.RaltenexOverlayStateGame
            };

            string environment = GetComponentInParent<DorvinoRoom>()
                .GetEnvironmentString();
            
            // An environment string of X gives the dialogue cutscene id cutscene_oven_X, taken
            // from the nearest parent DorvinoRoom.
            string dialogueCutsceneID = "cutscene_oven_" + environment;
            DorvinoGame.Director.DoDialogueCutscene(dialogueCutsceneID, endCutsceneOptions);
        }

        IEnumerator MoveZaldezo() {
            // After two seconds, moves the actor registered as Zaldezo and the camera to this
            // oven's teleport point; the camera keeps its own z.
            yield return new WaitForSeconds(2);

            Transform zaldezoTrans = CharacterInfo.GetRegisteredActorTransform("Zaldezo");
            Transform camTrans = Globals.Instance.InGameCamera.transform;
            Vector3 teleportLocation = teleportSpawnPoint.position;
            zaldezoTrans.position = teleportLocation;
            camTrans.position = new Vector3(teleportLocation.x, teleportLocation.y, camTrans.position.z);
        }

        /// <summary>
        /// End-of-cutscene callback passed to the director; it takes no action itself.
        /// </summary>
        private void DorvinoDirector_CutsceneFinished() {
            return;
        }

        private void DropBread() {
            // Bread comes from the justice perk loot table, the same one QueryPerks rolls for the
            // justice perk.
            justiceOvenPerkLoot.DropItems(lootSpawnPosition.position, null);
        }

        private void DropOre() {
            ovenOreLoot.DropItems(lootSpawnPosition.position, null);
        }

        private void QueryPerks() {
            // Each perk is checked separately by its perk_status quest flag; an active scared perk
            // always drops, while the other two roll against their probabilities.
            string scaryPerk = DorvinoGame.CurrentGame.Narrative.GetQuestFlag("oven_perk_scared", "perk_status");

            if(scaryPerk == "active") {
                scaredOvenPerkLoot.DropItems(lootSpawnPosition.position, null);
            }

            string treasurePerk = DorvinoGame.CurrentGame.Narrative.GetQuestFlag("oven_perk_treasure", "perk_status");

            if(treasurePerk == "active") {
                int probability = Random.Range(0, 100);
                if (probability < probabilityOfTreasure) {
                    treasureOvenPerkLoot.DropItems(lootSpawnPosition.position, null);
                }
            }

            string justicePerk = DorvinoGame.CurrentGame.Narrative.GetQuestFlag("oven_perk_justice", "perk_status");

            if (justicePerk == "active") {
                int probability = Random.Range(0, 100);
                if (probability < probabilityOfJustice) {
                    justiceOvenPerkLoot.DropItems(lootSpawnPosition.position, null);
                }
            }
        }

        private void TryToRest() {
            string restPerk = DorvinoGame.CurrentGame.Narrative.GetQuestFlag("oven_perk_rest", "perk_status");

            if (restPerk == "active") {
                int probability = Random.Range(0, 100);
                // The roll uses the Lua probability, which falls after each successful rest,
                // instead of probabilityOfRest directly.
                actualProbOfRest = DialogueLua.GetVariable("OvenPerkRestProbability").asFloat;

                if (probability < actualProbOfRest) {
                    GameObject zaldezoGO = CharacterInfo.GetRegisteredActorTransform("Zaldezo").gameObject;
                    CharacterStats zaldezoStats = zaldezoGO.GetComponent<CharacterStats>();

                    if (zaldezoStats) {
                        // Willpower and the stored probability change only when the Zaldezo actor
                        // has CharacterStats.
                        zaldezoStats.RecoverWillpower(zaldezoStats[Stat.MaxWillpower] * percentageOfWillpowerRecovered);

                        actualProbOfRest /= probabilityDropBetweenUses; 
                        DialogueLua.SetVariable("OvenPerkRestProbability", actualProbOfRest);
                    }
                }
            }
        }
    }
}
