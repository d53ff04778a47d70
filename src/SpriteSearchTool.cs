/*
 * Editor context-menu helpers that log facts about every SpriteRenderer under this object. They
 * can list the distinct texture names in use, list each sprite's texture name, or list the
 * renderers whose texture name contains atlasToFindFrom. Another adds IsometricObject wherever it
 * is missing. Renderers without a sprite are logged as null by the first two and skipped by the
 * search.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteSearchTool : MonoBehaviour
{
    public string atlasToFindFrom = "forest";

    [ContextMenu("expose used atlases")]
    void ExposeAtlases()
    {
        var srsList = GetComponentsInChildren<SpriteRenderer>();
        List<string> resultantList = new List<string>();

        for (int i = 0; i < srsList.Length; i++)
        {

            if (srsList[i].sprite != null)
            {
                // Contains keeps each texture name once, in the order first seen. The check is a
                // linear scan, so the cost grows quadratically with the number of distinct
                // textures.
                if (!resultantList.Contains(srsList[i].sprite.texture.name))
                {
                    resultantList.Add(srsList[i].sprite.texture.name);
                }
            }
            else
            {
                Debug.Log(srsList[i].name + " is null!");
            }
        }

        foreach (var item in resultantList)
        {
            Debug.Log(item);
        }
    }

    [ContextMenu("expose all sprites")]
    void ExposeAllSprites()
    {
        var srsList = GetComponentsInChildren<SpriteRenderer>();

        for (int i = 0; i < srsList.Length; i++)
        {

            if (srsList[i].sprite != null)
            {
                Debug.Log((srsList[i].sprite.texture.name));
            }
            else
            {
                Debug.Log(srsList[i].name + " is null!");
            }
        }
    }

    [ContextMenu("find sprites using atlas X")]
    void FindSpritesThatUseAtlas()
    {
        var srsList = GetComponentsInChildren<SpriteRenderer>();


        for (int i = 0; i < srsList.Length; i++)
        {

            // The null check runs first, so renderers without a sprite never reach the texture
            // lookup. The match is a case-sensitive substring test, so "forest" also matches
            // longer names that contain it.
            if (srsList[i].sprite != null && srsList[i].sprite.texture.name.Contains(atlasToFindFrom))
            {
                Debug.Log((srsList[i].name));
            }
        }
    }

    [ContextMenu("apply IsoObj.cs where missing")]
    void ApplyIsoObj()
    {
        var srsList = GetComponentsInChildren<SpriteRenderer>();

        int applyCount = 0;
        for (int i = 0; i < srsList.Length; i++)
        {

            if (srsList[i].GetComponent<IsometricObject>() == null)
            {
                srsList[i].gameObject.AddComponent<IsometricObject>();
                applyCount++;
            }
        }

        // Reports how many components were added out of all renderers found, for example "3 / 40".
        Debug.Log(string.Format("{0} / {1} sprites were missing IsoObj", applyCount.ToString(), srsList.Length.ToString()));
    }
}
