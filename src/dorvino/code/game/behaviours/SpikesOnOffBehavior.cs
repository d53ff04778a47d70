/*
 * Spike trap that waits TimeBeforeStart and then cycles. It raises the spikes with the attack on,
 * plays "death" to retract them with the attack off, and stays off for TimeBettwenOnOff before the
 * next cycle. Animation-complete events drive each step, so the cycle stalls if they do not
 * arrive.
 */
using UnityEngine;
namespace dorvino.code.game.behaviours
{
  using engine;
  using game.combat.datatypes;
  using utils;
  /// <summary>
  /// Component used by spikes_on_off trap
  /// </summary>
  internal class SpikesOnOffBehavior : SpikesBehaviour
  {
    private bool SpikesAreOff = true;
    public float TimeBeforeStart;
    public float TimeBettwenOnOff;
    private float startTimelapse;
    private float timelapse;
    private DamagerAttackScript attackScript;
    private bool startCycle;
    protected override void OnGlobalsLoaded()
    {
      base.OnGlobalsLoaded();
      // Finds the damager the base class just spawned and disables it, so the spikes do no harm
      // before they appear.
      attackScript = GetComponentInChildren<DamagerAttackScript>();
      attackScript.enabled = false;
    }
    public override void OnUpdate()
    {
      base.OnUpdate();

      //basically implements an initial delay before the trap appears
      if (!startCycle && startTimelapse >= TimeBeforeStart)
      {
        startCycle = true;
        // Setting the timer to the full period makes the first appearance happen on this same
        // update rather than one off period later.
        timelapse = TimeBettwenOnOff;
      }
      else
      {
        startTimelapse += entity.GetElapsedGameTime();
      }

      if (startCycle)
      {
        CycleUpdate();
      }

    }

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
      base.OnSelfEvent(eventId, eventArgs);
      switch (eventId)
      {
        case DorvinoEvents.AnimationEvent:
          AnimationEventArgs args = eventArgs as AnimationEventArgs;
          if (args.AnimationName == "appear" && args.AnimationEvent == "Complete")
          {
            attackScript.enabled = false;
            DorvinoEventsHelper.ChangeAnimation(this.entity, "death", false, 1f, false, false);
          }
          else if (args.AnimationName == "death" && args.AnimationEvent == "Complete")
          {
            SpikesAreOff = true;
          }
          break;
        default:
          break;
      }
    }
    void CycleUpdate()
    {
      if (SpikesAreOff)
      {
        // Off time only builds up once "death" completes; with TimeBettwenOnOff 3, the spikes
        // return 3 seconds after retracting.
        timelapse += entity.GetElapsedGameTime();
      }
      if (SpikesAreOff && timelapse >= TimeBettwenOnOff)
      {
        timelapse = 0;
        attackScript.enabled = true;
        SpikesAreOff = false;

        DorvinoEventsHelper.ChangeAnimation(this.entity, "appear", false, 1f, false, false);
      }
    }
  }
}
