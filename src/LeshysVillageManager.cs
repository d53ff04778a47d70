/*
 * Chooses the Leshy village spawn point on Awake from the quest flag "entrance" of
 * "leshy_q4.village_fight". It writes the choice into the chapter definition for both fresh starts
 * and loaded games.
 */
using UnityEngine;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.utils;

public class LeshysVillageManager : MonoBehaviour
{
    public ChapterDefinition chapterDef;

    void Awake()
    {
        string spawnPoint = "LevelStart";
        string spawnFlag = DorvinoGame.CurrentGame.Narrative.GetQuestFlag("leshy_q4.village_fight", "entrance");
        if (spawnFlag == "frontdoor")
        {
            spawnPoint = "LeshysVillageFrontdoor";
        }
        else if (spawnFlag == "backdoor")
        {
            spawnPoint = "LeshysVillageBackdoor";
        }
        else
        {
            // Any other flag value, including none, is logged and keeps the default "LevelStart".
            Debug.LogError("Something went wrong assigning spawn location in Leshys Village.");
        }

        chapterDef.SpawnPoint = spawnPoint;
        // Both fields get the same value, so loading a save lands at the same door as entering
        // fresh.
        chapterDef.SpawnPointOnLoadGame = spawnPoint;
    }
}
