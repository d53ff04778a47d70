using UnityEngine;

/// <summary>
/// Marker component only; objects carrying it stand for ones removed on load at runtime.
/// </summary>
[ExecuteInEditMode]
public class SimulatedDestroyOnLoad : MonoBehaviour
{
    // we don't need to do anything, but this class lets us know what objects
    // would have been destroyed on load at runtime in this scene

    // that way we can debug our scene as close to what it'll look like w/o being near an actual save file
    // that will never exist in world
}
