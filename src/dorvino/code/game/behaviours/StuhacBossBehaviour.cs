/*
 * Boss controller that stays dormant behind a dialogue until Trigger is called. Trigger("open")
 * plays an ice-shatter animation and breaks the side portal blocker. Any other action enables the
 * boss's state, behaviour tree, movement and health bar, hides the dialogue and starts the combat
 * encounter. Spikes and minions are tracked as CharacterStats lists that are filled through
 * AddSpike and AddMinion and read through GetSpike and GetMinionsCount. On death the boss breaks
 * the front portal blocker and ends the combat once no minions are listed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.behaviours.dialogue.actors;

namespace dorvino.code.game.behaviours
{
  using dorvino.code.game.behaviours.dialogue;
  using dorvino.code.game.buffs;
  using dorvino.code.game.combat;
  using dorvino.code.game.utils;
  using engine;

  public class StuhacBossBehaviour : DorvinoBehaviour, ITriggeredActor
  {
    public Buff PushbackBuff;

    private List<CharacterStats> Spikes;
    private List<CharacterStats> Minions;

    private CharacterState charState;
    NodeCanvas.BehaviourTrees.BehaviourTreeOwner behaviourTree;

    private DialogueEncounter dialogueEncounter;
    private CombatEncounter combatEncounter;

    private dorvino.code.engine.UI.ShowBossHealthBarOnStart showBossHealth;

    private GameObject portalBlockerFront;
    private GameObject portalBlockerSide;
    private GameObject combatBlockerCave;

    private void Start()
    {
      behaviourTree = GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>();
      charState = GetComponent<CharacterState>();

      dialogueEncounter = GetComponentInChildren<DialogueEncounter>();
      showBossHealth = GetComponent<dorvino.code.engine.UI.ShowBossHealthBarOnStart>();

      combatEncounter = GetComponentInParent<CombatEncounter>();
      // The blockers are looked up three levels above the boss, so the boss must sit at that
      // depth, with those children present.
      portalBlockerFront = transform.parent.parent.parent.Find("portal_blocker_front").gameObject;
      portalBlockerSide = transform.parent.parent.parent.Find("portal_blocker_side").gameObject;
      combatBlockerCave = transform.parent.parent.parent.Find("combat_blocker_cave").gameObject;

      // Spikes placed under the boss's parent register here, which needs the Spikes list already
      // created by GetReferences.
      StuhacBossSpikeSpawnMinion[] spikes = transform.parent.GetComponentsInChildren<StuhacBossSpikeSpawnMinion>();
      foreach (StuhacBossSpikeSpawnMinion spike in spikes)
      {
        spike.ParentBoss = this;
        Spikes.Add(spike.GetComponent<CharacterStats>());
      }
    }

    public override void GetReferences()
    {
      base.GetReferences();

      Spikes = new List<CharacterStats>();
      Minions = new List<CharacterStats>();

      this.GetComponent<BuffHolder>().AddBuff(PushbackBuff);
    }
    /// <summary>
    /// Prunes entries that are destroyed or at zero willpower, walking backwards so RemoveAt does
    /// not skip the next entry, then counts what remains.
    /// </summary>
    public int GetMinionsCount()
    {
      if (Minions == null)
      {
        return 0;
      }
      //Remove inactive minions.
      for (int i = Minions.Count - 1; i >= 0; i--)
        if (Minions[i] == null || Minions[i].CurrentWillpower <= 0)
          Minions.RemoveAt(i);

      return Minions.Count;
    }

    public CharacterStats GetSpike()
    {
      if (Spikes == null)
      {
        return null;
      }
      //Remove inactive spikes.
      for (int i = Spikes.Count - 1; i >= 0; i--)
        if (Spikes[i] == null || Spikes[i].CurrentWillpower <= 0)
          Spikes.RemoveAt(i);

      if (Spikes.Count == 0)
      {
        return null;
      }

      // The integer overload of Range excludes its max; with three live spikes the index is 0, 1
      // or 2.
      return Spikes[Random.Range(0, Spikes.Count)];
    }

    public void AddSpike(GameObject Spike)
    {
      if (this.Spikes == null)
      {
        this.Spikes = new List<CharacterStats>();
      }
      // Stores whatever GetComponent returns, null included; GetSpike later drops null entries.
      this.Spikes.Add(Spike.GetComponent<CharacterStats>());
    }

    public void AddMinion(GameObject Minion)
    {
      if (this.Minions == null)
      {
        this.Minions = new List<CharacterStats>();
      }
      this.Minions.Add(Minion.GetComponent<CharacterStats>());
    }

    private void Update()
    {

    }
    public void Trigger(params string[] parameters)
    {
      // Only the first parameter is read: "open" opens the way and any other value starts the
      // fight.
      string action = parameters[0];
      switch (action)
      {
        case "open":
          StartCoroutine(OpenWay());
          break;
        default:
          foreach (CharacterStats c in this.Spikes)
            c.gameObject.layer = LayerMask.NameToLayer("Hitable_Environment");
          gameObject.layer = LayerMask.NameToLayer("Enemy");
          charState.enabled = true;
          behaviourTree.enabled = true;
          this.entity.MovementEnable(true);
          showBossHealth.enabled = true;

          dialogueEncounter.gameObject.SetActive(false);

          combatEncounter.StartCombat();

          //even if he doesn't have to pass by this combat blocker, it will make sure the player does not go back in terms of context
          if (portalBlockerSide == null)
          {
            // Unity's == also treats a destroyed object as null, so the cave blocker is raised
            // once the side blocker is gone.
            combatBlockerCave.SetActive(true);
            combatBlockerCave.GetComponent<CombatBlocker>().Raise();
          }
          break;

      }

    }


    IEnumerator OpenWay()
    {
      DorvinoEventsHelper.ChangeAnimation(this.entity, "shatter_ice_pillar", false, 1f, false, false);
      // Gives the shatter animation 2.5 seconds before returning to idle and breaking the blocker.
      yield return new WaitForSeconds(2.5f);
      DorvinoEventsHelper.ChangeAnimation(this.entity, "idle", true, 1f, false, false);

      ObstacleBreakable breakable = this.portalBlockerSide.GetComponent<ObstacleBreakable>();
      breakable.enabled = true;
      CharacterStats stats = this.portalBlockerSide.GetComponent<CharacterStats>();
      stats.ForceKillEnemy();

    }
    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
      base.OnSelfEvent(eventId, eventArgs);

      switch (eventId)
      {
        case DorvinoEvents.Destroyed:
          if (this.portalBlockerFront)
          {
            ObstacleBreakable breakable = this.portalBlockerFront.GetComponent<ObstacleBreakable>();
            breakable.enabled = true;
            CharacterStats stats = this.portalBlockerFront.GetComponent<CharacterStats>();
            stats.ForceKillEnemy();
          }

          dialogueEncounter.gameObject.SetActive(false);

          // Reads the list as it stands, without the pruning that GetMinionsCount does.
          if (Minions.Count == 0)
          {
            combatEncounter.EndCombat();
          }
          break;
      }
    }
  }
}
