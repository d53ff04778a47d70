/*
 * Drives a hidden rock creature whose outcome depends on how the player treats it. A Player
 * entering its trigger makes it appear, then idle. The dialogue either ends in a trade that picks
 * a loot config and makes it leave tapping the rock, or in an angry leave. OnUpdate polls health:
 * any change before a trade counts as an attack and makes it aggressive once, and a drop to half
 * the starting ratio cracks the barrel once. When the death animation starts, the dead-stone
 * collider turns on and the player either gains aggressive reputation or receives the chosen loot.
 * OnGlobalsLoaded must run first, since it caches the stats and the starting health ratio used by
 * the polling.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    class Nuzdha : DorvinoBehaviour, ITriggeredActor
    {
        public Entity NuzdhaEntity;

        public GameObject DialogueEncounter;

        public PolygonCollider2D DeadStoneCollider;

        public float BadLuckIncrease = 250;

        public LootDropConfig DropLoot;

        public LootDropConfig ExtraDropLoot;

        public Vector2 DropOffset;

        public int AggressiveReputationIncrease = 1;

        LootDropConfig currentDropLootConfig;

        bool tradeSuccessful;

        bool zaldezoIsAggresive = false;

        bool gooseIsHidden = true;

        CharacterStats charStats;

        float startingHPRatio;

        bool barrelCracked;


        protected override void OnGlobalsLoaded()
        {
            GetReferences();

            charStats = NuzdhaEntity.GetComponent<CharacterStats>();
            // The starting ratio is the baseline; any later value different from it counts as a
            // hit.
            startingHPRatio = charStats.HealthRatio;

            // Events raised by NuzdhaEntity, including its animation events, are routed to
            // OnSelfEvent.
            NuzdhaEntity.RegisterForEvents(OnSelfEvent);

            DeadStoneCollider.enabled = false;
        }
        public override void OnUpdate()
        {
            // Runs once: the flag stops later frames from repeating the penalty.
            if(WasHitWithoutDialogue() && !zaldezoIsAggresive)
            {
                zaldezoIsAggresive = true;

                this.DialogueEncounter.SetActive(false);

                // The angry leave and the bad-luck penalty for the first player apply only while
                // the creature is visible; a hit while it is still hidden only closes the dialogue
                // and the collider.
                if(!gooseIsHidden)
                {
                    DorvinoEventsHelper.ChangeAnimation(NuzdhaEntity, "leave_angry");



                    Entity goose = Globals.Instance.CurentGameState.GetPlayer(0).Entity;
                    if(goose != null)
                    {
                        CharacterStats charStats = goose.GetComponent<CharacterStats>();
                        if(charStats != null)
                        {
                            charStats.IncreaseBadLuck(BadLuckIncrease, "Undefined");
                        }
                    }

                }
                GetComponent<Collider2D>().enabled = false;
            }

            if(WasHitWithoutDialogue() && !barrelCracked)
            {
                // The barrel cracks at half the starting ratio: a start of 1.0 cracks at 0.5 or
                // below, and a start of 0.8 at 0.4 or below.
                if(charStats.HealthRatio <= startingHPRatio / 2f)
                {
                    barrelCracked = true;
                    DorvinoEventsHelper.ChangeAnimation(NuzdhaEntity, "cracked_rock");
                }
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // Only objects tagged Player reveal it, and only while it is hidden, so the appear
            // animation plays once per hiding.
            if(other.tag == "Player" && gooseIsHidden)
            {
                gooseIsHidden = false;
                DorvinoEventsHelper.ChangeAnimation(NuzdhaEntity, "appear");
            }
        }
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId)
            {
                case DorvinoEvents.AnimationEvent:
                    AnimationEventArgs args = eventArgs as AnimationEventArgs;
                    
                    
                    if(args.AnimationName == "appear" && args.AnimationEvent == "Complete")
                    {
                        DorvinoEventsHelper.ChangeAnimation(NuzdhaEntity, "idle", true);
                    }
                    // After the angry leave finishes it counts as hidden again, so the next Player
                    // entry replays appear.
                    if(args.AnimationName == "leave_angry" && args.AnimationEvent == "Complete")
                    {
                        gooseIsHidden = true;
                    }

                    if(args.AnimationName == "death" && args.AnimationEvent == "Start")
                    {
                        DeadStoneCollider.enabled = true;

                        // Killing it without a successful trade raises aggressive reputation;
                        // after a trade, the chosen loot drops at its position plus DropOffset.
                        if(!tradeSuccessful)
                        {
                            Globals.Instance.GameActions.ChangeReputation(Globals.Instance.CurentGameState.GetPlayer(0).Entity, "aggressive", AggressiveReputationIncrease);
                        }
                        else
                        {
                            var currentPosition = NuzdhaEntity.transform.position;
                            currentDropLootConfig.DropItems(currentPosition + (Vector3)DropOffset, null);
                        }
                    }
                    break;
            }

        }

        bool WasHitWithoutDialogue()
        {
            // After a successful trade, health changes no longer count as hits.
            return startingHPRatio != charStats.HealthRatio && !tradeSuccessful;
        }

        public void Trigger(params string[] parameters)
        {
            // The checks run in order and a later match overrides an earlier one, so a parameter
            // containing both small_drop and large_drop ends with ExtraDropLoot; with no match,
            // the previous config stays.
            if(parameters[0].Contains("small_drop"))
            {
                currentDropLootConfig = DropLoot;

            }

            if(parameters[0].Contains("large_drop"))
            {
                currentDropLootConfig = ExtraDropLoot;


            }
            if(parameters[0].Contains("no_drop"))
            {
                currentDropLootConfig = null;
            }

            // A Unity object tests true here only when a config is assigned and not destroyed.
            if(currentDropLootConfig)
            {
                tradeSuccessful = true;
                charStats.CurrentWillpower = 1f;
                charStats.CurrentStamina = 0;
                DorvinoEventsHelper.ChangeAnimation(NuzdhaEntity, "leave_tap_rock");


            }
            else
            {
                DorvinoEventsHelper.ChangeAnimation(NuzdhaEntity, "leave_angry");
                gooseIsHidden = true;
            }
    
            // Either outcome ends the encounter by hiding the dialogue and turning off this
            // object's Collider2D.
            this.DialogueEncounter.SetActive(false);
            GetComponent<Collider2D>().enabled = false;



        }


    }
}
