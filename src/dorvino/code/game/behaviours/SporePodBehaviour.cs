using System.Collections.Generic;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
  using engine;
  using game.combat;
  using game.utils;

  //This will make sure that all the creatures killed by the spores of the boss will be reborn when the boss combat is finished.
  public class SporePodBehaviour : DorvinoBehaviour
  {
    [HideInInspector]
    public List<Entity> DeadCorruptedCreatures; //the corrupted creatures killed during the boss fight

    private bool triggeredAppearance = false;
    private string uniqueName = "SporePodBehaviour";

    public override void GetReferences()
    {
      base.GetReferences();
      DeadCorruptedCreatures = new List<Entity>();
      // The instance ID keys the persistent event subscription, so each pod gets its own kill
      // events.
      uniqueName = base.GetInstanceID().ToString();
    }
    // Fix position of spore pod to be child of combat encounter.
    private void OnEnable()
    {
      // A parentless pod attaches under the "enemies" child of the first CombatRoom that is in
      // combat. If none is in combat, it stays unparented.
      if (transform.parent == null)
      {
        GameObject[] encounters = GameObject.FindGameObjectsWithTag("CombatRoom");
        for (int i = 0; i < encounters.Length; i++)
          if (encounters[i].GetComponent<CombatEncounter>().IsDuringCombat)
          {
            transform.parent = encounters[i].transform.Find("enemies");
            break;
          }
      }
    }

    public override void OnUpdate()
    {
      base.OnUpdate();

      // Runs once, on the first update: idle becomes the default, then the appear move plays.
      if (!triggeredAppearance)
      {
        triggeredAppearance = true;
        AnimationPlayback animation = GetComponent<AnimationPlayback>();
        animation.defaultAnimationName = "idle";
        CombatMoves combat = gameObject.GetComponent<CombatMoves>();
        combat.ExecuteCombatMove("PodAppear", "appear", 0, null, true, false);
      }

      // Polled every update, so kills are collected only while this pod is updating.
      Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityKilled, uniqueName, OnEntityKilled);
    }

    //having a list containing them will help us to make them do something (like reborn)
    private void OnEntityKilled(DorvinoEventArgs eventArgs)
    {
      EntityKilledEventArgs args = eventArgs as EntityKilledEventArgs;
      // Only entities tagged "corrupted" are recorded. Null entities are skipped.
      if (args.Entity != null && args.Entity.HasTag("corrupted"))
        DeadCorruptedCreatures.Add(args.Entity);
    }
  }
}
