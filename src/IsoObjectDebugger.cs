/*
 * Editor helper: the Add Iso To Sprites context-menu command gathers every active SpriteRenderer
 * on this object and its children that has no IsometricObject, logs how many are missing out of
 * the total, then adds one to each.
 */
using System.Collections.Generic;
using UnityEngine;

public class IsoObjectDebugger : MonoBehaviour
{
    public string USAGE = "RIGHT CLICK COMPONENT -> Add Iso To Sprites";

    [ContextMenu("Add Iso To Sprites")]
    void AddIsoToSprites()
    {
        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        List<SpriteRenderer> spritesNoIso = new List<SpriteRenderer>();
        
        for (int i = 0; i < sprites.Length; i++)
        {
            // Only the renderer's own GameObject is checked, so an IsometricObject on a parent
            // does not count.
            if(sprites[i].GetComponent<IsometricObject>() == null)
            {
                spritesNoIso.Add(sprites[i]);
            }
        }

        Debug.Log(string.Format("{0}/{1} sprites missing IsoObj! Adding them now.", spritesNoIso.Count, sprites.Length));
        
        // Missing renderers are gathered before any component is added, so the logged count
        // describes the state before the change.
        for(int i = 0; i < spritesNoIso.Count; i++)
        {
            spritesNoIso[i].gameObject.AddComponent<IsometricObject>();
        }
    }
}
