/*
 * Enemy that gives itself a random skin for the current map's environment at Start. When
 * destroyed, it spawns ClonesNumber copies of SpawnPrefab near itself, each with an optional puff
 * effect. The first copy is spawned at once and the rest come from a coroutine. Copies are
 * parented to the entity's parent, so they stay in the same container after this spider is gone.
 */
namespace dorvino.code.game.behaviours
{
  using engine;
  using game.components;
  using game.utils;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;

  public class SpiderMotherBehaviour : DorvinoBehaviour
  {
    public int ClonesNumber = 2;

    public GameObject SpawnPrefab;
    public GameObject VFXPuff;

    public Vector2 SpawnOffset = Vector2.zero;

    [HideInInspector]
    public Vector3 DashStartLocation;

    /// <summary>
    /// Maps the first environment tag to candidate skin names; a tag that is not listed falls back
    /// to "farms".
    /// </summary>
    private static Dictionary<string, string[]> skins = new Dictionary<string, string[]>
    {
      {"farms",      new string[] {"bloodsucker"}},
      {"forest",     new string[] {"hairy"}},
      {"swamp",      new string[] {"green"}},
      {"winter",     new string[] {"purple"}},
      {"creepy_forest", new string[] {"creepy", "dark"}},
      {"corrupted_forest", new string[] {"beetle"}},
    };

    public bool AllowForSkinChange = true;
    /// <summary>
    /// A single slot, so only the first environment tag is read.
    /// </summary>
    private string[] environmentTags = new string[1];

    public void Start()
    {
      ChangeSkin();
    }

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
      base.OnSelfEvent(eventId, eventArgs);

      if (eventId == DorvinoEvents.Destroyed)
      {
        Vector3 offset = transform.position;
        MovementData movement = entity.GetComponent<MovementData>();
        if (movement)
        {
          bool isFacingRight = entity.GetComponent<MovementData>().Facing.x >= 0;
          offset = new Vector3(transform.position.x + +(!isFacingRight ? -SpawnOffset.x : SpawnOffset.x), transform.position.y + SpawnOffset.y, transform.position.y);
        }
        SpawnEnemy();
        StartCoroutine(SpawnRoutine());
      }
    }

    IEnumerator SpawnRoutine()
    {
      // Starts at 1 because SpawnEnemy has already made one copy; with ClonesNumber 2 this loop
      // spawns one more, two in all.
      for (int i = 1; i < ClonesNumber; i++)
      {
        // The integer overload of Random.Range excludes its max, so the x offset is -1 or 0, and y
        // is always -1.
        Vector2 randomOffset = new Vector2(Random.Range(-1, 1), -1);
        Vector3 spawnPos = transform.position + (Vector3)randomOffset;

        if (VFXPuff)
        {
          GameObject vfxGO = VFXPuff.Spawn();
          vfxGO.transform.position = spawnPos;
          // Lets a frame pass between spawns, but only when a puff effect is set.
          yield return new WaitForSeconds(0);
        }

        if (SpawnPrefab)
        {
          GameObject spider = Instantiate(SpawnPrefab, spawnPos, Quaternion.identity);
          spider.transform.SetParent(entity.transform.parent);
        }
      }
    }

    private void ChangeSkin()
    {
      if (!AllowForSkinChange)
      {
        return;
      }

      Spine.Unity.SkeletonAnimation sa = GetComponent<Spine.Unity.SkeletonAnimation>();

      if (DorvinoGame.CurrentGame != null && DorvinoGame.CurrentGame.MapTransition != null && DorvinoGame.CurrentGame.MapTransition.CurrentMapData != null)
      {
        DorvinoGame.CurrentGame.MapTransition.CurrentMapData.EnvironmentTag.GetTagsList(environmentTags);
      }

      // Without map data, or with no first tag, the skin comes from the "farms" entry.
      if (environmentTags == null || (environmentTags != null && environmentTags[0] == null))
      {
        environmentTags = new string[] { "farms" };
      }

      if (!skins.TryGetValue(environmentTags[0], out string[] candidateSkins))
      {
        candidateSkins = skins["farms"];
      }

      // Range excludes its max, so the index is always valid; for "creepy_forest" this picks
      // "creepy" or "dark".
      sa.skeleton.SetSkin(candidateSkins[UnityEngine.Random.Range(0, candidateSkins.Length)]);
    }

    private void SpawnEnemy()
    {
      Vector2 randomOffset = new Vector2(Random.Range(-1, 1), -1);
      Vector3 spawnPos = transform.position + (Vector3)randomOffset;

      if (VFXPuff)
      {
        GameObject vfxGO = VFXPuff.Spawn();
        vfxGO.transform.position = spawnPos;
      }

      if (SpawnPrefab)
      {
        GameObject spider = Instantiate(SpawnPrefab, spawnPos, Quaternion.identity);
        spider.transform.SetParent(entity.transform.parent);
      }
    }
  }
}
