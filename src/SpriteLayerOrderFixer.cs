/*
 * Editor context-menu tools that act on the sprite renderers under this object whose sorting layer
 * is named in layersToFix. One removes the IsometricObject component from those renderers'
 * objects. The other looks for pairs closer than minDistance that share a sorting order and pushes
 * one back by a random 3 to 9. It does that through IsometricObject's TargetOffset when that
 * component is present, and through sortingOrder otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteLayerOrderFixer : MonoBehaviour
{
    public string[] layersToFix = new string[] { "Ground", "GroundDecals" };
    public float minDistance = 2f;

    [ContextMenu("Remove IsoObj From Layers")]
    void RemoveIsoObjFromLayers()
    {

        var srsList = GetComponentsInChildren<SpriteRenderer>();
        List<SpriteRenderer> fixList = new List<SpriteRenderer>();

        for (int i = 0; i < srsList.Length; i++)
        {
            foreach (var item in layersToFix)
            {
                // Each renderer is compared with every listed name, so a name repeated in
                // layersToFix adds the same renderer twice.
                if(srsList[i].sortingLayerName.Equals(item))
                    fixList.Add(srsList[i]); 
            }
        }

        for (int i = 0; i < fixList.Count; i++)
        {
            if(fixList[i].gameObject.GetComponent<IsometricObject>() != null)
                DestroyImmediate(fixList[i].gameObject.GetComponent<IsometricObject>());
        }

        // The count logged is the number of matching renderers, including those that had no
        // IsometricObject to destroy.
        Debug.Log("Removed IsoObj from " + fixList.Count + " sprites!");

    }

    [ContextMenu("Fix Overlapped Sprites Sharing OrderInLayer")]
    void FixSpritesForSpecificLayer()
    {

        var srsList = GetComponentsInChildren<SpriteRenderer>();
        List<SpriteRenderer> fixList = new List<SpriteRenderer>();

        for (int i = 0; i < srsList.Length; i++)
        {
            foreach (var item in layersToFix)
            {
                if(srsList[i].sortingLayerName.Equals(item))
                    fixList.Add(srsList[i]); 
            }
        }

        for (int i = 0; i < fixList.Count; i++)
        {
            
            var target = fixList[i];

            for (int j = 0; j < fixList.Count; j++)
            {
                // Every ordered pair is visited, so target is also compared with itself, which the
                // next check skips.
                if (Vector3.Distance(target.transform.position, fixList[j].transform.position) < minDistance)
                {
                    if(target == fixList[j])
                        continue;

                    // Pairs are checked in both orders. Once sortingOrder is lowered the pair
                    // usually no longer matches, but the IsometricObject branch leaves
                    // sortingOrder unchanged, so the reverse visit can lower the partner as well.
                    if(target.sortingOrder == fixList[j].sortingOrder)
                    {   
                        if(target.GetComponent<IsometricObject>() != null)
                            target.GetComponent<IsometricObject>().TargetOffset -= UnityEngine.Random.Range(3, 10);
                        else
                            target.sortingOrder -= UnityEngine.Random.Range(3, 10);
                        
                        Debug.Log("Decreased sorting order for " + target.gameObject.name);
                    }
                }
                
            }

        }


    }
}
