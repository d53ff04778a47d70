/*
 * Debug key bindings for a combat test scene. Each Update looks up player 0 and, when a key is
 * released, shows prompt hints, awards a random achievement, spawns an enemy near the player,
 * shows notifications, raises a reputation, adds weapons or drops a random item. Nothing happens
 * until Globals and player 0 exist.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.items;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;
using dorvino.code.game.user_data.data;
using dorvino.code.game.user_data;
using dorvino.code.game.gameplay;
using static dorvino.code.game.Strings;
using Input = UnityEngine.Input;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.enums;

namespace dorvino.code.game.behaviours
{
    class CombatTestRoom : MonoBehaviour
    {
        [DorvinoProperty("dorvino.code.game.Strings+PersonalityId.Values")]
        public string ReputationToChange;
        [DorvinoProperty("dorvino.code.game.Strings+CharacterNames.Values")]
        public string EnemyToSpawnOn1;
        public GameObject Enemy;
        public float MaxDistanceFromPlayer;
        public float NrVodyanoys = 1;

        private void Update()
        {
            // be extra sure the player is present
            if (!Globals.Instance) return;

            // The player is fetched through the current game state every frame rather than cached.
            PlayerReference pref = Globals.Instance.CurentGameState.GetPlayer(0);
            // The bindings below read p and pref, so the whole method waits until player 0 is
            // registered.
            if (pref == null) return;

            Entity p = pref.Entity;

            // show action prompts
            if (Input.GetKeyUp(KeyCode.Alpha1))
            {
                // GetKeyUp fires only in the frame the key is released, so each press acts once.
                DorvinoEventsHelper.ShowPromptHint(pref.GetComponent<PlayerController>(), "RB", "Item", PromptUsage.World, "tutorial.action.press", "tutorial.action.magic");
            }
            // Alpha2 and Alpha3 are bound again further down, so a single press of either runs
            // both actions.
            if (Input.GetKeyUp(KeyCode.Alpha2))
            {
                DorvinoEventsHelper.ShowPromptHint(pref.GetComponent<PlayerController>(), "RB", "Dodge", PromptUsage.World, "tutorial.action.press", "tutorial.action.magic");
            }
            if (Input.GetKeyUp(KeyCode.Alpha3))
            {
                DorvinoEventsHelper.ShowPromptHint(pref.GetComponent<PlayerController>(), "RB", "Ranged", PromptUsage.World, "tutorial.action.press", "tutorial.action.magic");
            }
            // trigger achievements
            if (Input.GetKeyUp(KeyCode.X))
            {
                // test random achievements
                string[] achievements = new string[]{
                    "achievement.apple_gilded"
                    ,"achievement.apple_golden"
                    ,"achievement.bad_faith"
                    ,"achievement.boss_helper"
                    ,"achievement.chicken_killer"
                    ,"achievement.church_bell"
                    ,"achievement.endgame"
                    ,"achievement.ending_blacksmith"
                    ,"achievement.ending_death"
                    ,"achievement.ending_zaldezo_advisor"
                    ,"achievement.ending_zaldezo_maria"
                    ,"achievement.ending_zaldezo_tzar"
                    ,"achievement.ending_tzar_win"
                    ,"achievement.heated_heart"
                    ,"achievement.koschei_free"
                    ,"achievement.koschei_locked"
                    ,"achievement.likho_dead"
                    ,"achievement.likho_spared"
                    ,"achievement.morozko_dead"
                }
                ;
                // Random.Range with int bounds excludes the upper bound, so any index from 0 to
                // Length - 1 can be chosen.
                var achi = achievements[UnityEngine.Random.Range(0, achievements.Length)];

               
                DorvinoGame.CurrentGame.Achievements.AwardAchievement(achi);
            }
            if (Input.GetKeyUp(KeyCode.Alpha2) && Enemy)
            {
                // Spawns Enemy at a random point within 6 units of the player, in the same press
                // that shows the Dodge prompt above.
                Vector3 pos = p.transform.position + (Vector3)Random.insideUnitCircle * 6;
                Instantiate(Enemy, pos, Quaternion.identity);
            }
            if (Input.GetKeyUp(KeyCode.Alpha3))
            {
                // The kopek notification appears at this object's position rather than the
                // player's, with the value 10.
                Globals.Instance.GameActions.ShowKopekNotification(transform.position, 10);
            }
            if (Input.GetKeyUp(KeyCode.Alpha4))
            {
                Globals.Instance.GameActions.ShowNotification(pref.transform.position, NotificationType.WeaponReceived, 0f, "test");
            }
            if (Input.GetKeyUp(KeyCode.Alpha5))
            {
                Globals.Instance.GameActions.ShowNotification(pref.transform.position, NotificationType.BadLuckGained, 0f, null);
            }
            if (Input.GetKeyUp(KeyCode.Alpha6))
            {
                // Adds 1 to the reputation named by ReputationToChange for player 0.
                Globals.Instance.GameActions.ChangeReputation(Globals.Instance.CurentGameState.GetPlayer(0).Entity, ReputationToChange, 1);
            }
            // create some weapons
            if(Input.GetKeyUp(KeyCode.R))
            {
                // Adds two hammers to player 0's inventory: an iron one with three enhancements
                // and a silver one with a single enhancement.
                WeaponData w = new WeaponData("hammer", "ore_iron", new List<string>() { "enhancement_hammer_bouncer", "enhancement_hammer_chain", "enhancement_hammer_sieve" }, null, null);
                DorvinoGame.CurrentGame.Player.Inventory.AddWeapon(p, w, true);

                w = new WeaponData("hammer", "ore_silver", new List<string>() { "enhancement_arrow_head" }, null, null);
                DorvinoGame.CurrentGame.Player.Inventory.AddWeapon(p, w, true);
            }
            // Drops a random item two units to the right of the player, passing fall_from_sky to
            // SpawnItem.
            if (Input.GetKeyUp(KeyCode.G))
            {
                // 2. Pick a random item from the Items Database
                Item item = Globals.Content.Items.GetRandomItem();

                // 4. Make the item pop up above the player (nice animation from an offset to test the use of offset locations)
                Globals.Instance.GameActions.SpawnItem(item.Id, p.transform.position + new Vector3(2,0,0), "fall_from_sky");
            }
        }
    }

}
