/*
 * Runs the camp crow. Once the persistent GameplayStart event is seen, it waits two seconds and
 * plays the crow's land_on_rock animation. That animation's Drop event spawns ore items recorded
 * in world flags and may award an XP boost, and its Complete event opens the crow dialogue and
 * loops idle. Initialize seeds the crow's world flags and copies prices and tag lists into
 * Dialogue System Lua variables for the trade dialogue. Each Trigger call from dialogue adds the
 * given item's monetary value to the CampCrowReputation flag and recomputes CampCrowReputationRank
 * from ReputationRanks.
 */
using PixelCrushers.DialogueSystem;
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.gameplay;
using dorvino.code.game.items;
using dorvino.code.game.narrative;
using dorvino.code.game.utils;
using Random = UnityEngine.Random;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    class CrossroadCrow: DorvinoBehaviour, ITriggeredActor
    {
        [Header("Something Strong")]
        public int StrongPrice = 15;
        public TagList StrongTags;
        public TagList StrongExcludedTags;

        [Header("Something Shiny")]
        public int ShinyPrice = 10;
        public TagList ShinyTags;
        public TagList ShinyExcludedTags;

        [Header("Surprise")]

        public int SurprisePrice = 20;

        public TagList SurpriseTags;
        public TagList SurpriseExcludedTags;

        public GameObject CrowDialogueEncounter;

        public Entity CrowEntity;
        public GameObject CrowGO;

        public GameObject DropHammerOrePosition;
        public GameObject DropToolOrePosition;

        /// <summary>
        /// This key is passed along when the persistent GameplayStart event is processed in Update.
        /// </summary>
        private const string UniqueId = "CrossroadCrow";

        /// <summary>
        /// Guards against starting the land sequence more than once; it is reset in GetReferences.
        /// </summary>
        private bool landSequenceStarted;

        /// <summary>
        /// ReputationRanks holds thresholds of total reputation. The rank is how many of them are
        /// reached, so their order does not matter.
        /// </summary>
        [Header("Rank / Total Monetary Value Of Given Items")]
        public int[] ReputationRanks;

        /// <summary>
        /// Multiplies the player's current XP in the death boost; 50 XP at the default 2 awards
        /// 100.
        /// </summary>
        public float XPBoostMultiplier = 2;

        public override  void GetReferences()
        {
            landSequenceStarted = false;

            base.GetReferences();
            // Animation events of the crow entity arrive through OnCrowEvent, which drives the
            // item drops and the opening of the dialogue.
            CrowEntity.RegisterForEvents(OnCrowEvent);
        }

        /// <summary>
        /// Checked every frame so the land sequence starts whenever GameplayStart becomes
        /// available, and landSequenceStarted keeps it to one run.
        /// </summary>
        public void Update()
        {
            // Once the scene (gameplay) starts, play crow's land.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GameplayStart, UniqueId, OnGameplayStart);
        }

        public override void Initialize()
        {
            if (DorvinoGame.CurrentGame != null)
            {
                // Reputation and rank are stored as strings. Trigger parses CampCrowReputation
                // with int.Parse, so it must stay numeric.
                DorvinoGame.CurrentGame.WorldFlags.InitializeFlag("CampCrowReputation", "0");
                DorvinoGame.CurrentGame.WorldFlags.InitializeFlag("CampCrowReputationRank", "0");
                DorvinoGame.CurrentGame.WorldFlags.InitializeFlag("CampCrowDebt", "none");
                DorvinoGame.CurrentGame.WorldFlags.InitializeFlag("CampCrowPaidNow", "no");
            }

            // These Lua variables expose prices and tag filters to the dialogue database, with tag
            // lists passed as their ToString text.
            DialogueLua.SetVariable("SomethingShinyPrice", ShinyPrice);
            DialogueLua.SetVariable("SomethingShinyTags", ShinyTags.ToString());
            DialogueLua.SetVariable("SomethingShinyExcludedTags", ShinyExcludedTags.ToString());

            DialogueLua.SetVariable("SomethingStrongPrice", StrongPrice);
            DialogueLua.SetVariable("SomethingStrongTags", StrongTags.ToString());
            DialogueLua.SetVariable("SomethingStrongExcludedTags", StrongExcludedTags.ToString());

            DialogueLua.SetVariable("SurprisePrice", SurprisePrice);
            DialogueLua.SetVariable("SurpriseTags", SurpriseTags.ToString());
            DialogueLua.SetVariable("SurpriseExcludedTags", SurpriseExcludedTags.ToString());
        }
        public void Trigger(params string[] parameters)
        {
            // The first parameter must be the item id of what the player gave.
            string itemName = parameters[0];
            var tradedItem = Globals.Content.Items.GetById(itemName);
            
            // Get item's monetary value;
            var monetaryValue = tradedItem.MonetaryValue;

            // Get reputation value from world flags
            var reputationPoints = int.Parse(DorvinoGame.CurrentGame.WorldFlags.GetFlagState("CampCrowReputation"));

            // Add monetary value to it;
            reputationPoints += monetaryValue;

            // Update world flag with updated value;
            DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("CampCrowReputation", reputationPoints.ToString());


            //Update rank if necessary;
            int newRank = 0;

            // Counts the thresholds reached. With ReputationRanks {10, 30, 60} and 35 points the
            // rank becomes 2, and below 10 it stays 0.
            foreach (var t in ReputationRanks)
            {
                if (reputationPoints >= t)
                {
                    newRank++;
                }
            }

            //Update world flag with new rank again;
            string state = newRank.ToString();
            DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("CampCrowReputationRank", state);
        }

        // Called in the crow scene
        private void OnGameplayStart(DorvinoEventArgs eventArgs)
        {
            // Only the first GameplayStart starts the landing, which begins two seconds later.
            if (landSequenceStarted != true)
            {
                landSequenceStarted = true;
                Invoke(nameof(StartLandSequence), 2f);
            }
        }

        // Event of the crow animation
        private void OnCrowEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                // Args for AnimationEvent are expected to be AnimationEventArgs; any other type
                // makes the cast null.
                AnimationEventArgs animationEvent = eventArgs as AnimationEventArgs;

                if (animationEvent.AnimationName == "land_on_rock")
                {
                    if (animationEvent.AnimationEvent == "Drop")
                    {
                        DropCrowItems();
                    }

                    // At the end of the animation the crow will be idle
                    if (animationEvent.AnimationEvent == "Complete")
                    {
                        // The dialogue becomes available only once the landing has finished.
                        CrowDialogueEncounter.SetActive(true);
                        CrowEntity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs
                        {
                            AnimationName = "idle",
                            Loop = true,
                            TimeScale = 1f,
                        });
                    }
                }
            }
        }

        // Dropping items when the crow is ready
        private void DropCrowItems()
        {
            SpawnHammerOre();

            // The tool ore follows the hammer ore 0.1 seconds later and is invoked by method name.
            Invoke("SpawnToolOre", 0.1f);
            var value = DorvinoGame.CurrentGame.WorldFlags.GetFlagState("give_xp_boost_on_death");

            // The boost is granted once per setting of give_xp_boost_on_death to "true", and the
            // flag is reset to "false" right after.
            if (value != null && value == "true")
            {
                TriggerDeathXPBoost();
                DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("give_xp_boost_on_death", "false");
            }
        }

        private void TriggerDeathXPBoost()
        {
            var xp = DorvinoGame.CurrentGame.Player.XP;

            // With zero XP there is nothing to multiply, so no award is made.
            if (xp == 0)
                return;

            // The award is placed at the first player's position.
            var playerLocation = Globals.Instance.CurentGameState.Players[0].GetComponent<CharacterStats>().transform.position;
            GameActions.AwardXP(playerLocation, xp * XPBoostMultiplier);
        }

        // Spawn hammer ore or gem as the crow drops it;
        private void SpawnHammerOre()
        {
            var itemId = DorvinoGame.CurrentGame.WorldFlags.GetFlagState("hammer_ore_to_be_returned");

            // The flag holds the id of the item to return; an empty or missing value means nothing
            // is dropped.
            if (itemId != null && itemId != string.Empty)
            {
                Globals.Instance.GameActions.SpawnItem(itemId, DropHammerOrePosition.transform.position + (Vector3)RandomTargetOffset(), "crow_drop");
                // Clearing the flag keeps the same ore from dropping again on a later landing.
                DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("hammer_ore_to_be_returned", string.Empty);
            }
        }

        // Spawn tool kit ore or gem as the crow drops it;
        private void SpawnToolOre()
        {
            var itemId = DorvinoGame.CurrentGame.WorldFlags.GetFlagState("tool_ore_to_be_returned");

            if (itemId != null && itemId != string.Empty)
            {
                Globals.Instance.GameActions.SpawnItem(itemId, DropToolOrePosition.transform.position + (Vector3)RandomTargetOffset(), "crow_drop");
                DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("tool_ore_to_be_returned", string.Empty);
            }
        }

        // Start the animation of the crow with the animation name
        private void StartLandSequence()
        {
            CrowEntity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs
            {
                AnimationName = "land_on_rock",
                Loop = false,
                TimeScale = 1f,
            });
        }

        // Add a small offset when dropping items
        private Vector2 RandomTargetOffset()
        {
            // Scales a random point in the unit circle, giving an offset of up to 0.2 units from
            // the drop position.
            return 0.2f * Random.insideUnitCircle;
        }
    }
}
