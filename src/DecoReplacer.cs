/*
 * Editor context-menu tool that copies the first deco found anywhere under parentToStealFrom into
 * this object's room child. It resets the room's layout grid and destroys any existing deco first.
 */
using UnityEngine;
using dorvino.code.game.map_generation;

public class DecoReplacer : MonoBehaviour
{
    public Transform parentToStealFrom;
    
    [ContextMenu("Steal Deco")]
    void StealDeco()
    {
        var deco = parentToStealFrom.FindDeepChild("deco").gameObject;
        var room = transform.Find("room");

        room.GetComponent<RoomLayout>().LayoutGrid.Reset();
        var targetDeco = room.Find("deco");
        
        if(targetDeco != null)
            DestroyImmediate(targetDeco.gameObject, true);

        var newDeco = Instantiate(deco, room);
        newDeco.name = "deco";
    }
}
