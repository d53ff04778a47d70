/*
 * Runs a cinematic when it is triggered. It hides the dialogue encounter, then force-kills each
 * configured pod in array order, pausing before each kill. When isOozeBossCinematic is set, it
 * then posts the OozeBossReunite persistent event and spawns the OozeBoss prefab under this
 * object's parent. The pauses use WaitForSeconds, so they run on Unity's scaled time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

public class CorruptedPodCinematicBehaviour : DorvinoBehaviour, ITriggeredActor
{
    private CharacterStats charStats;
    private DialogueEncounter dialogueEncounter;
    private CombatEncounter combatEncounter;
    [SerializeField] private CharacterStats[] pods;
    [SerializeField] private float minTimeBetweenSpawns = 0.2f;
    [SerializeField] private float maxTimeBetweenSpawns = 0.8f;

    [Header("Ooze Boss Cinematic")]
    public bool isOozeBossCinematic;
    public GameObject OozeBoss;
    public GameObject OozeBossSpawnPos;
    public float DelayBeforeOozeBossAppears = 2f;

    private void Start()
    {
        // The search starts from the parent, so it can find a dialogue encounter on a sibling of
        // this object or anywhere under the parent, not only below this object.
        this.dialogueEncounter = transform.parent.GetComponentInChildren<DialogueEncounter>();
        this.combatEncounter = this.GetComponentInParent<CombatEncounter>();
    }

    public void Trigger(params string[] parameters)
    {
        // The trigger parameters are ignored; any trigger starts the same sequence.
        this.dialogueEncounter.gameObject.SetActive(false);

        StartCoroutine(KillSuccessively());

    }

    private IEnumerator KillSuccessively()
    {
        foreach (var pod in pods)
        {
            // The same delay comes before every kill, so the kills are evenly spaced. With three
            // pods and 0.2 seconds, they happen at 0.2, 0.4 and 0.6 seconds after the trigger.
            yield return new WaitForSeconds(minTimeBetweenSpawns);
            pod.ForceKillEnemy();
        }

        if (isOozeBossCinematic == true)
        {
            yield return new WaitForSeconds(DelayBeforeOozeBossAppears);

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.OozeBossReunite);//PlayVFX_RoomFog_Out

            yield return new WaitForSeconds(1);
            // Uses this object's own position when no spawn marker is assigned.
            Vector2 spawnPos = OozeBossSpawnPos != null ? OozeBossSpawnPos.transform.position : transform.position;
            var OozeBossSpawn = OozeBoss.Spawn(spawnPos);
            OozeBossSpawn.transform.SetParent(this.transform.parent);
        }

    }


}
