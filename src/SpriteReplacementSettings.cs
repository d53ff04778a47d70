/*
 * While the blood setting is off, swaps the renderer's sprite for ReplacementSprite and, if
 * ApplyToEntireGO is set, disables the enabled renderers in the hierarchy; both are restored when
 * blood is back on. A coroutine started in Awake polls the setting every WaitBetweenChecks seconds
 * for the object's lifetime.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.game.utils;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteReplacementSettings : MonoBehaviour
{
  public Sprite ReplacementSprite;

  public bool ApplyIfBloodOff;

  public bool ApplyToEntireGO;

  private Sprite OriginalSprite;

  private SpriteRenderer rndr;

  private Renderer[] hiddenRenderers;

  WaitForSeconds timeout;
  float WaitBetweenChecks = 1;
  void Awake()
  {
    rndr = GetComponent<SpriteRenderer>();
    OriginalSprite = rndr.sprite;

    // StartCoroutine runs the first check right away, so the sprite is already set when Awake
    // returns.
    StartCoroutine(TryReplacement());

    timeout = new WaitForSeconds(WaitBetweenChecks);
  }

  IEnumerator TryReplacement()
  {
    // Without metadata or a renderer at Awake, the coroutine ends after one frame and never checks
    // again.
    if (DorvinoGame.MetaData == null || rndr == null)
    {
      yield return null;
    }
    else
    {
      while (true)
      {
        bool mustReplaceSprite = false;
        if (ApplyIfBloodOff)
        {
          mustReplaceSprite |= !DorvinoGame.MetaData.Settings.IsBloodEnabled;
        }

        if (mustReplaceSprite)
        {
          //replace with child sprite when blood is off
          if (rndr.sprite == OriginalSprite)
          {
            // Only the original sprite is swapped, so a sprite set by other code is left alone.
            rndr.sprite = ReplacementSprite;
          }
          //hide whole go instead
          if (ApplyToEntireGO && hiddenRenderers == null)
          {
            // The renderers are disabled instead of the object, so this coroutine keeps running.
            hiddenRenderers = System.Array.FindAll(GetComponentsInChildren<Renderer>(true), r => r.enabled);
            // Only renderers that were enabled are stored, so restoring does not turn on ones that
            // were already off.
            foreach (Renderer r in hiddenRenderers) r.enabled = false;
          }
        }
        else
        {
          //if replaced, put the original back
          if (rndr.sprite == ReplacementSprite)
          {
            rndr.sprite = OriginalSprite;
          }
          //if hidden, show the go instead
          if (ApplyToEntireGO && hiddenRenderers != null)
          {
            foreach (Renderer r in hiddenRenderers) if (r) r.enabled = true;
            hiddenRenderers = null;
          }
        }
        yield return timeout;
      }
    }
  }
}
