/*
 * Spawns the hut exterior at the child "dorvino_hut_pos" as a hidden child of this entity. On the
 * first animation event it shows the hut one second later, playing "fall" and then a looping
 * "idle".
 */
using System.Collections;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
  using engine;
  using utils;

  /// <summary>
  /// Component used by the DorvinoHut_Landing entity
  /// </summary>
  internal class SpawnDorvinoHut : DorvinoBehaviour
  {
    public Entity DorvinoHutExterior;
    private Entity dorvinoHut;

    private bool landed;

    public override void GetReferences()
    {
      base.GetReferences();

      Transform dorvinoHutPos = transform.Find("dorvino_hut_pos");
      dorvinoHut = DorvinoHutExterior.Spawn(dorvinoHutPos.position);
      dorvinoHut.transform.SetParent(transform);
      dorvinoHut.gameObject.SetActive(false);

      landed = false;
    }

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
      base.OnSelfEvent(eventId, eventArgs);

      switch (eventId)
      {
        case DorvinoEvents.AnimationEvent:
          if (!landed)
          {
            // landed is set inside the coroutine before its first yield, so later animation events
            // do not start a second one.
            StartCoroutine(OnSpawnDorvino());
          }
          break;
        default:
          break;
      }
    }

    private IEnumerator OnSpawnDorvino()
    {
      landed = true;

      yield return new WaitForSeconds(1);

      dorvinoHut.gameObject.SetActive(true);

      dorvinoHut.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "fall", Loop = false });
      // Queued behind "fall", so idle begins once the fall ends.
      dorvinoHut.PostSelfEvent(DorvinoEvents.QueueAnimation, new AnimationChangingEventArgs { AnimationName = "idle", Loop = true });
    }
  }
}
