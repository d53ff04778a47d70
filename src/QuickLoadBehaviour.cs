using UnityEngine;

/// <summary>
/// Marker component with a flag; nothing in this class reads the flag.
/// </summary>
public class QuickLoadBehaviour : MonoBehaviour
{
    // yes this is a dumb class but it has allowed us to track down problems quickly using prefab checkers
    public bool disableThisGOOnAwake;
}
