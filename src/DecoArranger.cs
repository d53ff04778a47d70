/*
 * Edit-mode tool that rebuilds a room's decoration. It finds the old deco child, instantiates the
 * newDeco prefab in its place, and moves each SpriteRenderer into the prefab's Ground,
 * GroundDecals or Default child by its sorting layer. The old root is renamed and finally parented
 * under the new deco. After a run the room has one deco child holding the sorted sprites, plus
 * oldDeco with whatever was not moved.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DecoArranger : MonoBehaviour
{
    public GameObject[] quests;
    public GameObject newDeco;
    
    private void ArrangeSprites(Transform room)
    {
        Debug.Log("Arranging room " + room.name);
	    
	    //Finding oldDeco GameObject
	    Transform oldDeco = room.Find("deco");
	    if (oldDeco == null)
	    {
		    oldDeco = room.Find("decorations");
	    }

	    if (oldDeco == null)
	    {
		    Debug.LogError($"Room ->{room.name}- has no _deco_ object! ");
		    return;
	    }
	    
	    //Remaming the old deco to oldDeco
	    oldDeco.name = "oldDeco";
	    
	    //Making a new deco from deco parent.
	    GameObject deco = Instantiate(newDeco, room);
	    deco.transform.localPosition = Vector3.zero;
	    deco.name = "deco";
	    
	    Transform groundDeco = deco.transform.Find("Ground");
	    Transform groundDecalsDeco = deco.transform.Find("GroundDecals");
	    Transform defaultDeco = deco.transform.Find("Default");
	    
	    // The array is gathered before any reparenting, so moving sprites out of oldDeco does not
	    // change what the loop walks.
	    SpriteRenderer[] spriteRenderers = oldDeco.GetComponentsInChildren<SpriteRenderer>();
		int movedCount = 0;
	    for (int i = 0; i < spriteRenderers.Length; i++)
	    {
		    string layer = spriteRenderers[i].sortingLayerName;

		    if(layer == "Ground")
		    {
			    // Ground and GroundDecals sprites lose their IsometricObject component; Default
			    // sprites keep theirs.
			    spriteRenderers[i].transform.parent = groundDeco;
			    //Removing the old isometric objects
			    if (spriteRenderers[i].GetComponent<IsometricObject>())
				    DestroyImmediate(spriteRenderers[i].GetComponent<IsometricObject>());
				movedCount++;
			    continue;
		    }
		    if(layer == "GroundDecals")
		    {
			    spriteRenderers[i].transform.parent = groundDecalsDeco;
			    //Removing the old isometric objects
			    if (spriteRenderers[i].GetComponent<IsometricObject>())
				    DestroyImmediate(spriteRenderers[i].GetComponent<IsometricObject>());
				movedCount++;
			    continue;
		    }
		    if(layer == "Default")
		    {
				spriteRenderers[i].transform.parent = defaultDeco;
				movedCount++;
			    continue;
		    }
		    
				// Sprites on any other sorting layer stay under oldDeco and are only logged.
				Debug.Log($"Sprite {spriteRenderers[i]} from {room.name} has layer {layer}");
	    }
	    Debug.Log($"Succesfully moved {movedCount} sprites from {room.name}");
	    oldDeco.parent = deco.transform;
	    
    }
}
