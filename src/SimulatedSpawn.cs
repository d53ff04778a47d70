using UnityEngine;


/// <summary>
/// Marker component only; marks objects that spawn per scene at runtime.
/// </summary>
[ExecuteInEditMode]
public class SimulatedSpawn : MonoBehaviour
{
    // we don't need to do anything, but this class lets us know what objects
    // would have spawned on a per scene basis
    // that way we can debug our scene as close to what it'll look like w/o being near an actual save file
    // that will never exist in world edit mode

}
